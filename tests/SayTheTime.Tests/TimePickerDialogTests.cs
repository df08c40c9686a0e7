using System.Reflection;

namespace SayTheTime.Tests;

public sealed class TimePickerDialogTests
{
    private static T Field<T>(TimePickerDialog dialog, string name) =>
        (T)typeof(TimePickerDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(dialog);

    private static void PressEnter(TextBox box) =>
        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(box, new object[] { new KeyEventArgs(Keys.Enter) });

    [Fact]
    public void OutOfRangeInitialMinuteIsClamped()
    {
        using var dialog = new TimePickerDialog(1500);
        Assert.Equal(1439, dialog.MinuteOfDay);
        Assert.Equal("23:59", Field<Label>(dialog, "preview").Text);
    }

    [Fact]
    public void EditingTheBoxesUpdatesMinuteOfDayAndThePreview()
    {
        using var dialog = new TimePickerDialog(0);
        Field<TextBox>(dialog, "hour").Text = "7";
        Field<TextBox>(dialog, "minute").Text = "5";
        Assert.Equal(425, dialog.MinuteOfDay);
        Assert.Equal("07:05", Field<Label>(dialog, "preview").Text);

        // An hour out of range keeps the last valid minute and shows dashes.
        Field<TextBox>(dialog, "hour").Text = "24";
        Assert.Equal(425, dialog.MinuteOfDay);
        Assert.Equal("--:--", Field<Label>(dialog, "preview").Text);
    }

    [Fact]
    public void SteppersWrap()
    {
        using var dialog = new TimePickerDialog(59);
        dialog.Show();
        var buttons = dialog.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<RoundedButton>().ToList();
        buttons.Single(b => b.AccessibleName == "Decrease hour").PerformClick();
        buttons.Single(b => b.AccessibleName == "Increase minute").PerformClick();
        Assert.Equal(23 * 60, dialog.MinuteOfDay);
    }

    [Fact]
    public void EnterClosesWithOkOnlyOnAValidTime()
    {
        using var dialog = new TimePickerDialog(0);
        dialog.Show();
        var hour = Field<TextBox>(dialog, "hour");
        hour.Text = "25";
        PressEnter(hour);
        Assert.Equal(DialogResult.None, dialog.DialogResult);
        Assert.True(dialog.Visible);

        hour.Text = "21";
        PressEnter(hour);
        Assert.Equal(DialogResult.OK, dialog.DialogResult);
        Assert.Equal(21 * 60, dialog.MinuteOfDay);
    }
}
