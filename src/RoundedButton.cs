/*
 * A flat button drawn as a rounded rectangle: filled with BackColor, or with HoverColor while the
 * mouse is over a button that is not Primary, edged with BorderColor, and its Text centred in
 * ForeColor.
 */
using System.Drawing.Drawing2D;

namespace SayTheTime;

internal sealed class RoundedButton : Button
{
    private bool hovering;

    public bool Primary { get; set; }
    public Color BorderColor { get; set; }
    public Color HoverColor { get; set; }

    protected override void OnMouseEnter(EventArgs e)
    {
        hovering = true;
        Invalidate();
        base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        hovering = false;
        Invalidate();
        base.OnMouseLeave(e);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // The corners outside the rounded shape take the parent's colour, so the button looks
        // rounded on any panel.
        e.Graphics.Clear(Parent?.BackColor ?? BackColor);
        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
        using var path = MainForm.RoundedRectangle(new Rectangle(0, 0, Width - 1, Height - 1), 8);
        using var fill = new SolidBrush(hovering && !Primary ? HoverColor : BackColor);
        using var edge = new Pen(BorderColor);
        e.Graphics.FillPath(fill, path);
        e.Graphics.DrawPath(edge, path);
        TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor,
            TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
    }
}
