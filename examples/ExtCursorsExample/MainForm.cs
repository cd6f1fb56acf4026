/*
 * Builds a form whose two buttons get their cursors from two ExtCursor components through one
 * ExtCursorsLink, and prints the native handles once the form is shown. InitializeComponent sets
 * all properties between BeginInit and EndInit, so each cursor loads only after its whole source
 * has been described.
 */
using System;
using System.Windows.Forms;

namespace ExtCursorsExample
{
    /// <summary>A form whose InitializeComponent is written as the Windows Forms designer writes it.</summary>
    public class MainForm : Form
    {
        private System.ComponentModel.IContainer components;
        private ExtCursors.ExtCursor arrowCursor;
        private ExtCursors.ExtCursor busyCursor;
        private ExtCursors.ExtCursorsLink cursorsLink;
        private Button arrowButton;
        private Button busyButton;

        public MainForm()
        {
            InitializeComponent();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // OnShown runs after the constructor's EndInit calls, so these handles belong to the
            // loaded cursors. Matching each ExtCursor handle against its button's Cursor handle
            // shows whether the link assigned it.
            Console.WriteLine("arrowCursor.Handle: " + this.arrowCursor.Handle);
            Console.WriteLine("busyCursor.Handle: " + this.busyCursor.Handle);
            Console.WriteLine("arrowButton.Cursor.Handle: " + this.arrowButton.Cursor.Handle);
            Console.WriteLine("busyButton.Cursor.Handle: " + this.busyButton.Cursor.Handle);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.arrowCursor = new ExtCursors.ExtCursor();
            this.busyCursor = new ExtCursors.ExtCursor();
            this.cursorsLink = new ExtCursors.ExtCursorsLink();
            this.arrowButton = new System.Windows.Forms.Button();
            this.busyButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.arrowCursor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.busyCursor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cursorsLink)).BeginInit();
            this.SuspendLayout();
            //
            // arrowCursor
            //
            this.arrowCursor.CursorLocation = "/projects/ExtCursorsExample/Cursors/arrow.cur";
            this.arrowCursor.CursorLocationLocal = true;
            this.arrowCursor.SharedHandle = true;
            //
            // busyCursor
            //
            this.busyCursor.Resource = "Cursors\\busy.ani;ExtCursorsExample.Cursors;Busy";
            //
            // arrowButton
            //
            this.cursorsLink.SetCursor(this.arrowButton, this.arrowCursor);
            this.arrowButton.Location = new System.Drawing.Point(12, 12);
            this.arrowButton.Name = "arrowButton";
            this.arrowButton.Size = new System.Drawing.Size(120, 23);
            this.arrowButton.TabIndex = 0;
            this.arrowButton.Text = "Arrow cursor";
            //
            // busyButton
            //
            this.cursorsLink.SetCursor(this.busyButton, this.busyCursor);
            this.busyButton.Location = new System.Drawing.Point(12, 41);
            this.busyButton.Name = "busyButton";
            this.busyButton.Size = new System.Drawing.Size(120, 23);
            this.busyButton.TabIndex = 1;
            this.busyButton.Text = "Busy cursor";
            //
            // MainForm
            //
            this.ClientSize = new System.Drawing.Size(284, 81);
            this.Controls.Add(this.busyButton);
            this.Controls.Add(this.arrowButton);
            this.Name = "MainForm";
            this.Text = "ExtCursors example";
            ((System.ComponentModel.ISupportInitialize)(this.arrowCursor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.busyCursor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cursorsLink)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
