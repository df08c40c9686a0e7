/*
 * A fixed-size modal dialog picks a time of day as minutes after midnight (0–1439). The text
 * boxes, arrow steppers, Up/Down keys and quick-minute chips all edit the hour and minute boxes.
 * Every text change reruns UpdatePreview, which refreshes the preview, the validation text, the
 * chip highlight and MinuteOfDay. The confirm button and Enter call Commit, which validates both
 * fields before closing with OK, while Cancel, Escape and the close button close without
 * validating.
 */
namespace SayTheTime;

internal sealed class TimePickerDialog : Form
{
    private readonly PictureBox logo;
    private readonly TextBox hour = new TextBox();
    private readonly TextBox minute = new TextBox();
    private readonly Label preview;
    private readonly Label validation;
    private readonly RoundedButton[] minuteChips = new RoundedButton[4];
    private readonly int[] quickMinutes = new[] { 0, 15, 30, 45 };

    /// <summary>
    /// This is updated on every valid edit as well as on commit, so after Cancel it may hold a
    /// typed value, and DialogResult tells whether it was confirmed.
    /// </summary>
    public int MinuteOfDay { get; private set; }

    public TimePickerDialog(int initialMinute)
    {
        // Out-of-range input is clamped first, so 1500 becomes 1439 and shows as 23:59, and -5
        // becomes 0.
        initialMinute = Math.Clamp(initialMinute, 0, 1439);
        MinuteOfDay = initialMinute;

        Text = "Choose a time";
        ClientSize = new Size(560, 552);
        // Size is the outer window size that follows from the ClientSize just set, and pinning
        // both limits to it stops the dialog from resizing.
        MinimumSize = MaximumSize = Size;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        BackColor = Color.FromArgb(8, 12, 18);
        ForeColor = Color.FromArgb(232, 241, 248);
        Font = new Font("Segoe UI", 10);

        logo = new PictureBox
        {
            Image = AppBranding.LoadLogoImage(),
            SizeMode = PictureBoxSizeMode.Zoom,
            Size = new Size(34, 34),
            Location = new Point(22, 15),
            BackColor = Color.Transparent
        };
        Controls.Add(logo);
        Controls.Add(new Label
        {
            Text = "CHOOSE A TIME",
            Font = new Font("Segoe UI", 8, FontStyle.Bold),
            ForeColor = Color.FromArgb(164, 181, 197),
            AutoSize = true,
            Location = new Point(68, 24)
        });

        var close = new RoundedButton
        {
            Text = "×",
            Size = new Size(34, 34),
            Location = new Point(506, 15),
            FlatStyle = FlatStyle.Flat,
            BackColor = Color.FromArgb(8, 12, 18),
            ForeColor = Color.FromArgb(164, 181, 197),
            Font = new Font("Segoe UI", 17),
            BorderColor = Color.FromArgb(8, 12, 18),
            HoverColor = Color.FromArgb(22, 34, 45),
            DialogResult = DialogResult.Cancel
        };
        Controls.Add(close);

        // AddCenteredLabel centres against ClientSize.Width, so these calls depend on ClientSize
        // having been set above.
        AddCenteredLabel("Set your quiet-hours time", new Font("Segoe UI", 20, FontStyle.Bold), Color.FromArgb(235, 243, 249), 72);
        AddCenteredLabel("Use 24-hour time. Type a value or adjust it below.", new Font("Segoe UI", 10), Color.FromArgb(151, 170, 187), 109);

        var timeCard = new Panel
        {
            Location = new Point(30, 150),
            Size = new Size(500, 148),
            BackColor = Color.FromArgb(15, 22, 31)
        };
        timeCard.Paint += (_, e) =>
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // The rectangle is one pixel smaller than the panel so the drawn edge stays inside the
            // paint area.
            using var path = MainForm.RoundedRectangle(new Rectangle(0, 0, timeCard.Width - 1, timeCard.Height - 1), 16);
            using var fill = new SolidBrush(Color.FromArgb(15, 22, 31));
            using var edge = new Pen(Color.FromArgb(38, 61, 78));
            e.Graphics.FillPath(fill, path);
            e.Graphics.DrawPath(edge, path);
        };
        Controls.Add(timeCard);

        timeCard.Controls.Add(new Label { Text = "HOUR", Font = new Font("Segoe UI", 8, FontStyle.Bold), ForeColor = Color.FromArgb(143, 160, 177), AutoSize = true, Location = new Point(93, 17) });
        timeCard.Controls.Add(new Label { Text = "MINUTE", Font = new Font("Segoe UI", 8, FontStyle.Bold), ForeColor = Color.FromArgb(143, 160, 177), AutoSize = true, Location = new Point(326, 17) });
        ConfigureInput(hour, new Point(20, 43));
        ConfigureInput(minute, new Point(262, 43));
        // For 1320 this gives 1320 / 60 = 22 and 1320 % 60 = 0, so the boxes show "22" and "00".
        // The TextChanged handlers are attached later, so the first preview comes from the
        // UpdatePreview call at the end of the constructor.
        hour.Text = (initialMinute / 60).ToString("00");
        minute.Text = (initialMinute % 60).ToString("00");
        timeCard.Controls.Add(hour);
        timeCard.Controls.Add(minute);
        var divider = new Label { Text = ":", Font = new Font("Segoe UI", 23, FontStyle.Bold), ForeColor = Color.FromArgb(81, 205, 238), AutoSize = true, Location = new Point(230, 54) };
        timeCard.Controls.Add(divider);
        // A negative target drives the hour box and a positive one the minute box; x 204 and 446
        // place each up/down pair beside its box.
        AddStepper(timeCard, 204, true, -1);
        AddStepper(timeCard, 204, false, -1);
        AddStepper(timeCard, 446, true, 1);
        AddStepper(timeCard, 446, false, 1);
        timeCard.Controls.Add(new Label { Text = "00–23", Font = new Font("Segoe UI", 8), ForeColor = Color.FromArgb(119, 137, 155), AutoSize = true, Location = new Point(83, 116) });
        timeCard.Controls.Add(new Label { Text = "00–59", Font = new Font("Segoe UI", 8), ForeColor = Color.FromArgb(119, 137, 155), AutoSize = true, Location = new Point(325, 116) });

        AddCenteredLabel("QUICK MINUTES", new Font("Segoe UI", 8, FontStyle.Bold), Color.FromArgb(143, 160, 177), 318);
        for (int i = 0; i < quickMinutes.Length; i++)
        {
            // Each iteration copies the minute into its own local, so each chip's handler writes
            // its own minute; chips sit at x 152, 230, 308 and 386.
            int value = quickMinutes[i];
            var chip = new RoundedButton
            {
                Text = $":{value:00}",
                Size = new Size(70, 38),
                Location = new Point(152 + (i * 78), 346),
                FlatStyle = FlatStyle.Flat,
                BackColor = Color.FromArgb(18, 31, 42),
                ForeColor = Color.FromArgb(211, 224, 234),
                Font = new Font("Segoe UI Semibold", 9, FontStyle.Bold),
                BorderColor = Color.FromArgb(44, 68, 84),
                HoverColor = Color.FromArgb(29, 50, 65)
            };
            chip.Click += (_, _) =>
            {
                // Setting the text fires TextChanged, so the preview and chip highlight follow
                // while the hour stays as it is.
                minute.Text = value.ToString("00");
                minute.SelectAll();
                minute.Focus();
            };
            minuteChips[i] = chip;
            Controls.Add(chip);
        }

        var previewBadge = new Panel
        {
            Size = new Size(132, 52),
            Location = new Point(214, 397),
            BackColor = Color.FromArgb(15, 29, 41)
        };
        previewBadge.Paint += (_, e) =>
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            using var path = MainForm.RoundedRectangle(new Rectangle(0, 0, previewBadge.Width - 1, previewBadge.Height - 1), 12);
            using var fill = new SolidBrush(Color.FromArgb(15, 29, 41));
            e.Graphics.FillPath(fill, path);
        };
        preview = new Label
        {
            Dock = DockStyle.Fill,
            TextAlign = ContentAlignment.MiddleCenter,
            Font = new Font("Segoe UI Semibold", 22, FontStyle.Bold),
            ForeColor = Color.FromArgb(81, 205, 238)
        };
        previewBadge.Controls.Add(preview);
        Controls.Add(previewBadge);

        validation = new Label
        {
            Text = "",
            Font = new Font("Segoe UI", 8),
            ForeColor = Color.FromArgb(239, 132, 145),
            AutoSize = true,
            Location = new Point(32, 458)
        };
        Controls.Add(validation);

        var footer = new Panel { Dock = DockStyle.Bottom, Height = 76, BackColor = Color.FromArgb(13, 20, 29) };
        footer.Paint += (_, e) =>
        {
            using var pen = new Pen(Color.FromArgb(34, 51, 65));
            e.Graphics.DrawLine(pen, 0, 0, footer.Width, 0);
        };
        var cancel = new RoundedButton
        {
            Text = "Cancel",
            Size = new Size(94, 42),
            Location = new Point(288, 17),
            FlatStyle = FlatStyle.Flat,
            BackColor = Color.FromArgb(20, 34, 46),
            ForeColor = Color.FromArgb(220, 232, 241),
            Font = new Font("Segoe UI Semibold", 9, FontStyle.Bold),
            BorderColor = Color.FromArgb(48, 75, 94),
            HoverColor = Color.FromArgb(28, 48, 62),
            DialogResult = DialogResult.Cancel
        };
        // With DialogResult None the button does not close the dialog by itself, and Commit
        // decides after validating.
        var confirm = new RoundedButton
        {
            Text = "Use this time",
            Size = new Size(130, 42),
            Location = new Point(394, 17),
            Primary = true,
            FlatStyle = FlatStyle.Flat,
            BackColor = Color.FromArgb(81, 205, 238),
            ForeColor = Color.FromArgb(7, 15, 21),
            Font = new Font("Segoe UI Semibold", 9, FontStyle.Bold),
            BorderColor = Color.FromArgb(81, 205, 238),
            DialogResult = DialogResult.None
        };
        confirm.Click += (_, _) => Commit();
        footer.Controls.Add(cancel);
        footer.Controls.Add(confirm);
        Controls.Add(footer);

        // These make Enter activate confirm and Escape activate Cancel anywhere in the form.
        AcceptButton = confirm;
        CancelButton = cancel;

        hour.TextChanged += (_, _) => UpdatePreview();
        minute.TextChanged += (_, _) => UpdatePreview();
        // Leaving a box normalises it: "7" becomes "07", empty or non-numeric text becomes "00",
        // and 99 in the hour box becomes "23", which fires UpdatePreview again.
        hour.Leave += (_, _) => Normalize(hour, 23);
        minute.Leave += (_, _) => Normalize(minute, 59);
        hour.KeyDown += InputKeyDown;
        minute.KeyDown += InputKeyDown;
        UpdatePreview();
    }

    private static void ConfigureInput(TextBox box, Point location)
    {
        box.Location = location;
        box.Size = new Size(168, 68);
        // Two characters allow values up to "99", and the range checks come from UpdatePreview,
        // Commit and Normalize rather than from the box.
        box.MaxLength = 2;
        box.TextAlign = HorizontalAlignment.Center;
        box.BorderStyle = BorderStyle.FixedSingle;
        box.BackColor = Color.FromArgb(10, 16, 24);
        box.ForeColor = Color.FromArgb(235, 243, 249);
        box.Font = new Font("Segoe UI Light", 27);
        box.ShortcutsEnabled = true;
        box.AccessibleRole = AccessibleRole.SpinButton;
    }

    private void AddStepper(Control parent, int x, bool up, int target)
    {
        var button = new RoundedButton
        {
            Text = up ? "▲" : "▼",
            Size = new Size(38, 31),
            Location = new Point(x, up ? 43 : 78),
            FlatStyle = FlatStyle.Flat,
            BackColor = Color.FromArgb(18, 31, 42),
            ForeColor = Color.FromArgb(207, 224, 235),
            Font = new Font("Segoe UI", 9, FontStyle.Bold),
            BorderColor = Color.FromArgb(44, 68, 84),
            HoverColor = Color.FromArgb(29, 50, 65),
            AccessibleName = (up ? "Increase " : "Decrease ") + (target < 0 ? "hour" : "minute")
        };
        button.Click += (_, _) => Step(target, up ? 1 : -1);
        parent.Controls.Add(button);
    }

    /// <summary>
    /// The sign of target picks the box: negative means the hour, which wraps at 24, and otherwise
    /// the minute, which wraps at 60. Text that does not parse counts as 0, and parsed values are
    /// clamped first, so a minute of "75" stepped up becomes 59 + 1 = 00. Adding modulus before the
    /// remainder keeps the result non-negative: hour 00 stepped down gives (0 - 1 + 24) % 24 = 23,
    /// and hour 23 stepped up gives 00.
    /// </summary>
    private void Step(int target, int delta)
    {
        TextBox box = target < 0 ? hour : minute;
        int modulus = target < 0 ? 24 : 60;
        int maximum = modulus - 1;
        int current = int.TryParse(box.Text, out var parsed) ? Math.Clamp(parsed, 0, maximum) : 0;
        box.Text = ((current + delta + modulus) % modulus).ToString("00");
        // The value is selected so the next typed digits replace it.
        box.SelectAll();
        box.Focus();
    }

    private void InputKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.KeyCode is Keys.Up or Keys.Down)
        {
            // The sender picks the target the same way the steppers do, -1 for the hour box and 1
            // for the minute box. Suppressing the key press keeps the text box from handling the
            // key as well.
            Step(sender == hour ? -1 : 1, e.KeyCode == Keys.Up ? 1 : -1);
            e.Handled = e.SuppressKeyPress = true;
        }
        else if (e.KeyCode == Keys.Enter)
        {
            Commit();
            e.Handled = e.SuppressKeyPress = true;
        }
    }

    private static void Normalize(TextBox box, int max)
    {
        if (!int.TryParse(box.Text, out var value))
        {
            value = 0;
        }
        box.Text = Math.Clamp(value, 0, max).ToString("00");
    }

    /// <summary>
    /// Both boxes are parsed, and only when both are in range do MinuteOfDay and the preview
    /// change: "7" and "5" give 425 and "07:05". Otherwise the preview shows dashes with a range
    /// hint, and MinuteOfDay keeps its last valid value.
    /// </summary>
    private void UpdatePreview()
    {
        bool hourValid = int.TryParse(hour.Text, out var hours) && hours >= 0 && hours <= 23;
        bool minuteValid = int.TryParse(minute.Text, out var mins) && mins >= 0 && mins <= 59;

        if (hourValid && minuteValid)
        {
            MinuteOfDay = hours * 60 + mins;
            preview.Text = $"{hours:00}:{mins:00}";
            validation.Text = "";
        }
        else
        {
            preview.Text = "--:--";
            validation.Text = "Enter an hour from 00 to 23 and a minute from 00 to 59.";
        }

        for (int i = 0; i < minuteChips.Length; i++)
        {
            if (minuteChips[i] is { } chip)
            {
                // A chip is highlighted only when the minute is valid and matches it exactly,
                // whatever the hour: minute "30" highlights the third chip and "31" highlights
                // none.
                bool selected = minuteValid && mins == quickMinutes[i];
                chip.Primary = selected;
                chip.BackColor = selected ? Color.FromArgb(81, 205, 238) : Color.FromArgb(18, 31, 42);
                chip.ForeColor = selected ? Color.FromArgb(7, 15, 21) : Color.FromArgb(211, 224, 234);
                chip.BorderColor = selected ? Color.FromArgb(81, 205, 238) : Color.FromArgb(44, 68, 84);
                chip.Invalidate();
            }
        }
    }

    private void Commit()
    {
        // This starts at 0 because a failed hour check short-circuits past the out assignment, and
        // the compiler needs minutes definitely assigned.
        int minutes = 0;
        bool invalid = !int.TryParse(hour.Text, out var hours) || hours < 0 || hours > 23 ||
            !int.TryParse(minute.Text, out minutes) || minutes < 0 || minutes > 59;
        // On invalid input the dialog stays open, shows the message and puts focus on the hour
        // box.
        if (invalid)
        {
            validation.Text = "Enter a valid 24-hour time before continuing.";
            hour.Focus();
            return;
        }

        MinuteOfDay = hours * 60 + minutes;
        // ShowDialog then returns OK to the caller, which can read MinuteOfDay.
        DialogResult = DialogResult.OK;
        Close();
    }

    private void AddCenteredLabel(string text, Font font, Color color, int top)
    {
        var label = new Label { Text = text, Font = font, ForeColor = color, AutoSize = true };
        // The measured text width is centred in the 560-pixel client width, so a 200-pixel text
        // starts at x 180.
        label.Location = new Point((ClientSize.Width - TextRenderer.MeasureText(text, font).Width) / 2, top);
        Controls.Add(label);
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        // This runs here because GlassTitleBar.Apply takes the window handle, which exists only
        // once it has been created.
        GlassTitleBar.Apply(Handle);
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        // This disposes the image loaded for the logo in the constructor, since the PictureBox
        // does not release its image itself.
        logo.Image?.Dispose();
        base.OnFormClosed(e);
    }
}
