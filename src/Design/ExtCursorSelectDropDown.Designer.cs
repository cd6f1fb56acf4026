namespace ExtCursors.Design {
    partial class ExtCursorSelectDropDown {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing ) {
            if ( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.listBox_ExtCursors = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // listBox_ExtCursors
            // 
            this.listBox_ExtCursors.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listBox_ExtCursors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox_ExtCursors.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.listBox_ExtCursors.FormattingEnabled = true;
            this.listBox_ExtCursors.IntegralHeight = false;
            this.listBox_ExtCursors.Location = new System.Drawing.Point( 0, 0 );
            this.listBox_ExtCursors.Name = "listBox_ExtCursors";
            this.listBox_ExtCursors.Size = new System.Drawing.Size( 160, 293 );
            this.listBox_ExtCursors.TabIndex = 0;
            this.listBox_ExtCursors.MouseUp += new System.Windows.Forms.MouseEventHandler( this.listBox_ExtCursors_MouseUp );
            this.listBox_ExtCursors.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler( this.listBox_ExtCursors_MouseDoubleClick );
            this.listBox_ExtCursors.DrawItem += new System.Windows.Forms.DrawItemEventHandler( this.listBox_ExtCursors_DrawItem );
            this.listBox_ExtCursors.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler( this.listBox_ExtCursors_MeasureItem );
            this.listBox_ExtCursors.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler( this.ExtCursorSelectDropDown_PreviewKeyDown );
            this.listBox_ExtCursors.MouseDown += new System.Windows.Forms.MouseEventHandler( this.listBox_ExtCursors_MouseDown );
            this.listBox_ExtCursors.SelectedValueChanged += new System.EventHandler( this.listBox_ExtCursors_SelectedValueChanged );
            // 
            // ExtCursorSelectDropDown
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add( this.listBox_ExtCursors );
            this.Name = "ExtCursorSelectDropDown";
            this.Size = new System.Drawing.Size( 160, 293 );
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler( this.ExtCursorSelectDropDown_PreviewKeyDown );
            this.Resize += new System.EventHandler( this.ExtCursorSelectDropDown_Resize );
            this.ResumeLayout( false );

        }

        #endregion

    }
}
