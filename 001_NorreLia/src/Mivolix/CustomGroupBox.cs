/*
 * Draws the group box frame itself in a chosen color and width, or draws no frame, and paints the
 * caption over the top edge. Each property setter stores its value and invalidates the control so
 * that OnPaint redraws with the new setting.
 */
using System.Drawing;
using System.Windows.Forms;

public class CustomGroupBox : System.Windows.Forms.GroupBox
{
    private Color borderColor = Color.Black;
    private int borderWidth = 1;
    private bool noBorder = false;

    public Color BorderColor
    {
        get
        {
            return this.borderColor;
        }
        set
        {
            borderColor = value;
            this.Invalidate();
        }
    }

    public int BorderWidth
    {
        get
        {
            return this.borderWidth;
        }
        set
        {
            borderWidth = value;
            this.Invalidate();
        }
    }

    public bool NoBorder
    {
        get
        {
            return this.noBorder;
        }
        set
        {
            noBorder = value;
            this.Invalidate();
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // With empty text the measured size can come back zero, so a 13-pixel height is used
        // instead to keep the frame's top edge placed as if a caption were there.
        Size tSize = TextRenderer.MeasureText(this.Text, this.Font);
        if (tSize.Height == 0)
        {
            tSize.Height = 13;
        }

        if (!noBorder)
        {
            // The pen is centered on the outline, so the rectangle is inset by half its width;
            // e.g. pen 3, caption height 15 and box 200x100 give (1, 7, 197, 91).
            Rectangle borderRectangle = new Rectangle(this.borderWidth / 2, tSize.Height / 2, this.Width - this.borderWidth, this.Height - (tSize.Height / 2) - ((this.borderWidth + 1) / 2));

            using (System.Drawing.Pen drawPen = new System.Drawing.Pen(borderColor, borderWidth))
            {
                e.Graphics.DrawRectangle(drawPen, borderRectangle);
            }
        }

        // The caption background is filled first so the border line under the text is hidden,
        // leaving a gap in the frame. The caption is drawn with or without the border.
        if (this.Text != "")
        {
            // The caption area starts 6 pixels plus half the pen width from the left and is 6
            // pixels wider than the text.
            Rectangle textRectangle = new Rectangle(6 + (this.borderWidth / 2), 0, tSize.Width + 6, tSize.Height);

            using (SolidBrush backBrush = new SolidBrush(this.BackColor), foreBrush = new SolidBrush(ForeColor))
            {
                e.Graphics.FillRectangle(backBrush, textRectangle);
                e.Graphics.DrawString(this.Text, Font, foreBrush, textRectangle);
            }
        }
    }
}
