/*
 * The program's one window, in TimePickerDialog's dark palette. It loads UserSettings, shows one
 * control per setting and saves each change at once. A timer says the time whenever the minute of
 * the day is a multiple of IntervalMinutes, outside quiet hours, after a chime when that is on. A
 * NotifyIcon keeps the program in the notification area: closing the window hides it there, and
 * only the icon's Exit ends the program.
 */
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Media;

namespace SayTheTime;

internal sealed class MainForm : Form
{
    private readonly UserSettings settings = UserSettings.Load();
    private readonly SpeechService speech = new SpeechService();
    private readonly IReadOnlyList<VoiceChoice> voices = Array.Empty<VoiceChoice>();
    private readonly Label status;
    private readonly NotifyIcon trayIcon;
    private readonly System.Windows.Forms.Timer clock = new System.Windows.Forms.Timer { Interval = 1000 };
    private bool startHidden;
    private int lastMinute = -1;

    public MainForm(bool startInTray)
    {
        startHidden = startInTray;
        Text = "Say the Time";
        ClientSize = new Size(420, 424);
        MinimumSize = MaximumSize = Size;
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        BackColor = Color.FromArgb(8, 12, 18);
        ForeColor = Color.FromArgb(232, 241, 248);
        Font = new Font("Segoe UI", 10);

        var logo = (Bitmap)AppBranding.LoadLogoImage();
        Icon = Icon.FromHandle(logo.GetHicon());
        Controls.Add(new PictureBox { Image = logo, SizeMode = PictureBoxSizeMode.Zoom, Size = new Size(34, 34), Location = new Point(22, 15) });
        Controls.Add(new Label
        {
            Text = "SAY THE TIME",
            Font = new Font("Segoe UI", 8, FontStyle.Bold),
            ForeColor = Color.FromArgb(164, 181, 197),
            AutoSize = true,
            Location = new Point(68, 24)
        });

        status = new Label { ForeColor = Color.FromArgb(239, 132, 145), Font = new Font("Segoe UI", 8), Location = new Point(24, 376), Size = new Size(372, 40) };
        Controls.Add(status);
        try
        {
            voices = speech.GetVoices();
        }
        catch (Exception ex)
        {
            status.Text = ex.Message;
        }

        AddLabel("Say the time every", 24, 74);
        var interval = new NumericUpDown
        {
            Minimum = 1,
            Maximum = 1440,
            Value = settings.IntervalMinutes,
            Location = new Point(196, 70),
            Width = 72,
            BorderStyle = BorderStyle.FixedSingle,
            BackColor = Color.FromArgb(10, 16, 24),
            ForeColor = Color.FromArgb(235, 243, 249)
        };
        interval.ValueChanged += (_, _) =>
        {
            settings.IntervalMinutes = (int)interval.Value;
            settings.Save();
        };
        Controls.Add(interval);
        AddLabel("minutes", 278, 74);

        AddLabel("Voice", 24, 116);
        var voice = new ComboBox
        {
            DropDownStyle = ComboBoxStyle.DropDownList,
            FlatStyle = FlatStyle.Flat,
            Location = new Point(96, 112),
            Width = 300,
            BackColor = Color.FromArgb(10, 16, 24),
            ForeColor = Color.FromArgb(235, 243, 249)
        };
        // The first entry stands for the system's default voice and stores an empty id.
        voice.Items.Add(new VoiceChoice("", "System default voice"));
        voice.Items.AddRange(voices.ToArray());
        voice.SelectedIndex = voices.ToList().FindIndex(v => v.Id == settings.VoiceId) + 1;
        voice.SelectedIndexChanged += (_, _) =>
        {
            settings.VoiceId = ((VoiceChoice)voice.SelectedItem).Id;
            settings.Save();
        };
        Controls.Add(voice);

        AddCheckBox("Prefer Microsoft Mark", 156, settings.PreferMicrosoftMark, value => { settings.PreferMicrosoftMark = value; settings.Save(); });
        AddCheckBox("Chime before the time", 188, settings.ChimeEnabled, value => { settings.ChimeEnabled = value; settings.Save(); });
        AddCheckBox("Say the time at startup", 220, settings.SpeakAtStartup, value => { settings.SpeakAtStartup = value; settings.Save(); });
        CheckBox startup = null!;
        startup = AddCheckBox("Start when I sign in", 252, settings.StartWithWindows, async value =>
        {
            // The box shows the state that the registration reports, which may differ from the
            // one asked for.
            settings.StartWithWindows = await StartupRegistration.SetEnabledAsync(value);
            startup.Checked = settings.StartWithWindows;
            settings.Save();
        });
        AddCheckBox("Quiet hours from", 290, settings.DoNotDisturbEnabled, value => { settings.DoNotDisturbEnabled = value; settings.Save(); });
        AddTimeButton(196, 284, () => settings.DoNotDisturbStartMinute, minute => settings.DoNotDisturbStartMinute = minute);
        AddLabel("to", 282, 290);
        AddTimeButton(310, 284, () => settings.DoNotDisturbEndMinute, minute => settings.DoNotDisturbEndMinute = minute);

        var sayNow = new RoundedButton
        {
            Text = "Say the time now",
            Size = new Size(372, 42),
            Location = new Point(24, 328),
            Primary = true,
            FlatStyle = FlatStyle.Flat,
            BackColor = Color.FromArgb(81, 205, 238),
            ForeColor = Color.FromArgb(7, 15, 21),
            Font = new Font("Segoe UI Semibold", 9, FontStyle.Bold),
            BorderColor = Color.FromArgb(81, 205, 238)
        };
        sayNow.Click += (_, _) => SayTime(DateTime.Now);
        Controls.Add(sayNow);

        var menu = new ContextMenuStrip();
        menu.Items.Add("Open Say the Time", null, (_, _) =>
        {
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
        });
        menu.Items.Add("Say the time now", null, (_, _) => SayTime(DateTime.Now));
        menu.Items.Add("Exit", null, (_, _) =>
        {
            clock.Stop();
            speech.Dispose();
            trayIcon.Dispose();
            Application.Exit();
        });
        trayIcon = new NotifyIcon { Icon = Icon, Text = "Say the Time", ContextMenuStrip = menu, Visible = true };

        _ = StartupRegistration.SetEnabledAsync(settings.StartWithWindows);
        if (settings.SpeakAtStartup) Tick(DateTime.Now, startup: true);
        clock.Tick += (_, _) => Tick(DateTime.Now);
        clock.Start();
    }

    /// <summary>
    /// Says the time once in each minute of the day that is a multiple of IntervalMinutes, or at
    /// startup in any minute, unless quiet hours hold it. The minute is marked as handled either
    /// way, so a start on the interval is not said twice.
    /// </summary>
    internal void Tick(DateTime now, bool startup = false)
    {
        int minute = now.Hour * 60 + now.Minute;
        if (minute == lastMinute) return;
        lastMinute = minute;
        if ((startup || minute % settings.IntervalMinutes == 0) && !IsQuietTime(settings, minute)) SayTime(now);
    }

    /// <summary>
    /// Quiet hours run from the start minute up to, not including, the end minute, and wrap past
    /// midnight when the end comes first: 22:00 to 08:00 holds 23:15 and 07:59 but not 08:00.
    /// </summary>
    internal static bool IsQuietTime(UserSettings settings, int minute)
    {
        int start = settings.DoNotDisturbStartMinute;
        int end = settings.DoNotDisturbEndMinute;
        return settings.DoNotDisturbEnabled && (start <= end ? minute >= start && minute < end : minute >= start || minute < end);
    }

    /// <summary>
    /// The chosen voice wins; without one, Microsoft Mark's OneCore voice when it is preferred and
    /// listed; otherwise null, which leaves the engine's voice.
    /// </summary>
    internal static string? ChooseVoice(UserSettings settings, IReadOnlyList<VoiceChoice> voices)
    {
        if (!string.IsNullOrEmpty(settings.VoiceId)) return settings.VoiceId;
        return settings.PreferMicrosoftMark
            ? voices.FirstOrDefault(v => string.Equals(v.Id, SpeechService.MarkVoiceId, StringComparison.OrdinalIgnoreCase))?.Id
            : null;
    }

    private void SayTime(DateTime now)
    {
        // A speech error is shown in the window and leaves the clock running.
        try
        {
            if (settings.ChimeEnabled) SystemSounds.Asterisk.Play();
            speech.Speak($"It's {now.ToString("h:mm tt", CultureInfo.InvariantCulture)}", ChooseVoice(settings, voices));
            status.Text = "";
        }
        catch (Exception ex)
        {
            status.Text = ex.Message;
        }
    }

    public static GraphicsPath RoundedRectangle(Rectangle bounds, int radius)
    {
        int diameter = radius * 2;
        var path = new GraphicsPath();
        path.AddArc(bounds.Left, bounds.Top, diameter, diameter, 180, 90);
        path.AddArc(bounds.Right - diameter, bounds.Top, diameter, diameter, 270, 90);
        path.AddArc(bounds.Right - diameter, bounds.Bottom - diameter, diameter, diameter, 0, 90);
        path.AddArc(bounds.Left, bounds.Bottom - diameter, diameter, diameter, 90, 90);
        path.CloseFigure();
        return path;
    }

    private void AddLabel(string text, int left, int top) =>
        Controls.Add(new Label { Text = text, ForeColor = Color.FromArgb(151, 170, 187), AutoSize = true, Location = new Point(left, top) });

    private CheckBox AddCheckBox(string text, int top, bool value, Action<bool> changed)
    {
        var box = new CheckBox { Text = text, Checked = value, AutoSize = true, FlatStyle = FlatStyle.Flat, Location = new Point(24, top) };
        box.CheckedChanged += (_, _) => changed(box.Checked);
        Controls.Add(box);
        return box;
    }

    private void AddTimeButton(int left, int top, Func<int> read, Action<int> store)
    {
        var button = new RoundedButton
        {
            Text = FormatMinute(read()),
            Size = new Size(76, 34),
            Location = new Point(left, top),
            FlatStyle = FlatStyle.Flat,
            BackColor = Color.FromArgb(20, 34, 46),
            ForeColor = Color.FromArgb(220, 232, 241),
            Font = new Font("Segoe UI Semibold", 9, FontStyle.Bold),
            BorderColor = Color.FromArgb(48, 75, 94),
            HoverColor = Color.FromArgb(28, 48, 62)
        };
        button.Click += (_, _) =>
        {
            using var dialog = new TimePickerDialog(read());
            if (dialog.ShowDialog(this) != DialogResult.OK) return;
            store(dialog.MinuteOfDay);
            settings.Save();
            button.Text = FormatMinute(dialog.MinuteOfDay);
        };
        Controls.Add(button);
    }

    private static string FormatMinute(int minute) => $"{minute / 60:00}:{minute % 60:00}";

    protected override void SetVisibleCore(bool value)
    {
        // With --tray the first request to show the window is refused, so it starts hidden.
        base.SetVisibleCore(value && !startHidden);
        if (value) startHidden = false;
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        GlassTitleBar.Apply(Handle);
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // Closing the window hides it in the notification area, where the clock keeps running.
        if (e.CloseReason == CloseReason.UserClosing)
        {
            e.Cancel = true;
            Hide();
        }
        base.OnFormClosing(e);
    }
}
