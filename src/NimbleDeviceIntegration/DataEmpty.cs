/*
 * Fills its parent with its designer-set background image, centered, and paints a 2-pixel light
 * gray border: outset on the left and top edges, inset on the right and bottom.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NimbleDeviceIntegration
{
    public partial class DataEmpty : UserControl
    {
        public DataEmpty()
        {
            InitializeComponent();
            this.Dock = DockStyle.Fill;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.FromArgb(214, 214, 214), 2, ButtonBorderStyle.Outset, Color.FromArgb(214, 214, 214), 2, ButtonBorderStyle.Outset, Color.FromArgb(214, 214, 214), 2, ButtonBorderStyle.Inset, Color.FromArgb(214, 214, 214), 2, ButtonBorderStyle.Inset);
        }
    }
}
