using System.ComponentModel;
using System.Windows.Forms;
namespace PelroLor {

    public class LightDX : System.Windows.Forms.UserControl {
        private IContainer components = null;

        public LightDX() {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // LightDX
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "LightDX";
            this.Size = new System.Drawing.Size(113, 109);
            this.ResumeLayout(false);
        }

        #endregion Component Designer generated code
    }
}
