/*
 * Lets the user pick a cursor at design time, either from a cursor file on disk or from a cursor
 * entry in one of the project's .resx files. Execute takes the current value string and finds the
 * project's resource files through the designer host and EnvDTE. It then restores the previous
 * choice and shows the form modally, and the OK handler writes the result back into _Value. That
 * value is empty, a file path, or "filename;namespace path;name". The radio, combo and list
 * handlers share _InternalChange, so they stay quiet while code changes the controls, and all of
 * them draw through ShowCursorPreview.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel.Design;
using EnvDTE;

namespace ExtCursors
{
	namespace Design
	{
		/// <summary>
		/// Modal picker whose result is read from _Value after Execute returns true.
		/// </summary>
		public class ExtCursorResourceEditorDialog : System.Windows.Forms.Form
		{
			/// <summary>
			/// Lets the unmanaged cleanup in Dispose run only once, even when Dispose is called
			/// again.
			/// </summary>
			private bool _Disposed;
			
			private ITypeDescriptorContext _Context;
			private IServiceProvider _Provider;
			private IDesignerHost _DesignerHost;
			
			/// <summary>
			/// Holds the input value passed to Execute, and after OK the chosen value: empty, a
			/// cursor file path, or three parts separated by semicolons.
			/// </summary>
			internal string _Value;
			
			/// <summary>
			/// Path of the local cursor file; it is reset to empty when loading fails, so OK never
			/// returns a path that could not be loaded.
			/// </summary>
			private string _LocalValue;
			private Cursor _LocalCursor;
			/// <summary>
			/// Native handle returned by LoadImage; while _OwnedHandle is true it was created here
			/// and must be released with DestroyCursor.
			/// </summary>
			private IntPtr _HCursor=IntPtr.Zero;
			private bool _OwnedHandle;
			
			/// <summary>
			/// Line height of the list font; -1 until Execute measures it, and 16 if measuring
			/// throws.
			/// </summary>
			private int _TextHeight=-1;
			/// <summary>
			/// Half-transparent control colour painted over list thumbnails while the project panel
			/// is disabled.
			/// </summary>
			private Brush _FadeBrush;
			
			/// <summary>
			/// While true, the selection and check handlers return without acting, so code can
			/// change controls without side effects.
			/// </summary>
			private bool _InternalChange;
			/// <summary>
			/// Size of the thumbnail box drawn for each list item, taken from the standard arrow
			/// cursor.
			/// </summary>
			private System.Drawing.Size _CursorSize;
			private System.Drawing.StringFormat _StringFormat;
			
			#region VS Windows Form Designer Generated Code
			public ExtCursorResourceEditorDialog()
			{
				//This call is required by the Windows Form Designer.
				InitializeComponent();
			}
			
			/// <summary>
			/// Returns true only when the user closes with OK; the chosen value is then in _Value.
			/// </summary>
			public bool Execute(ITypeDescriptorContext context, IServiceProvider provider, String value)
			{
				EnvDTE._DTE dte;
				EnvDTE.Projects projects;
				EnvDTE.Project project;
				EnvDTE.ProjectItems projectItems;
				EnvDTE.ProjectItem projectItem;
				System.Collections.Generic.List<DesignCursorResources> csr;
				
				_Context = context;
				_Provider = provider;
				_Value = value;
				
				_InternalChange = true;
				
				// Alpha 127 of 255 gives roughly half coverage over the thumbnail.
				_FadeBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(127, System.Drawing.SystemColors.Control));
				
				Graphics g=null;
				SizeF s;
				try
				{
					g = Graphics.FromHwnd(Handle);
					// The sample mixes tall letters, descenders and brackets, so the measured
					// height covers a full line of the list font.
					s = g.MeasureString("([Hg", listBox_Resources.Font);
					_TextHeight = System.Convert.ToInt32(s.Height);
					g.Dispose();
				}
				catch
				{
					_TextHeight = 16;
				}
				finally
				{
					if (g != null)
						g.Dispose();
				}
				
				_CursorSize = System.Windows.Forms.Cursors.Arrow.Size;
				
				// Item text stays on one line, is centred vertically and ends in an ellipsis when
				// too long.
				_StringFormat = new System.Drawing.StringFormat(System.Drawing.StringFormatFlags.NoWrap);
				_StringFormat.Alignment = System.Drawing.StringAlignment.Near;
				_StringFormat.LineAlignment = System.Drawing.StringAlignment.Center;
				_StringFormat.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
				
				_InternalChange = false;
				
				//Grab Project Resource files
				try
				{
					_DesignerHost = (IDesignerHost)_Provider.GetService(typeof(IDesignerHost));
					
					// The part before the first dot is taken as the project name, e.g.
					// "MyApp.Form1" gives "MyApp"; a name with no dot makes Substring throw, which
					// lands in the catch below.
					string projName = _DesignerHost.RootComponentClassName;
					projName = projName.Substring(0, projName.IndexOf('.'));
					
					dte = (EnvDTE._DTE)_Context.GetService(typeof(EnvDTE._DTE));
					
					projects = dte.Solution.Projects;
					System.Collections.IEnumerator myEnum = projects.GetEnumerator();
					while (myEnum.MoveNext()) 
					{
						project = ((EnvDTE.Project)(myEnum.Current));
						
						// Only the project whose Name equals that prefix is scanned for resource
						// files.
						if (project.Name == projName)
						{
							string FilePath = System.IO.Path.GetDirectoryName(project.FullName);
							
							projectItems = project.ProjectItems;
							System.Collections.IEnumerator myEnum2 = projectItems.GetEnumerator();
							while (myEnum2.MoveNext()) 
							{
								// have to get project resource files 
								projectItem = ((EnvDTE.ProjectItem)(myEnum2.Current));
								
								//We can't just check the extension for .resx
								//because .resx could be in a subfolder
								
								GetProjectResources(projectItem, projName, FilePath);
								
							}
						}
					}
					
					// With no .resx found, the project option cannot be chosen.
					if (comboBox_ProjectResource.Items.Count == 0)
					{
						//No Resource Files
						radioButton_Project.Enabled = false;
					}
					else
					{
						// The project radio is not checked yet, so the combo handler does nothing
						// here; the list is filled explicitly by the next call.
						comboBox_ProjectResource.SelectedIndex = 0;
						LoadProjectResourceFiles();
					}
				}
				catch
				{
					//Not in a provider/designer context
					//We will silently catch the error
				}
				
				_InternalChange = false;
				
				_LocalValue = "";
				if (_Value == "")
				{
					// Checking the radio runs its handler, which disables the project panel and
					// shows the empty local preview.
					radioButton_Local.Checked = true;
				}
				else if (_Value.IndexOf(';')>-1)
				{
					//this is a resource file
					//splits the string into an array of three strings
					string[] results = _Value.Split(';');
					
					bool found = false;
					int rf_index = -1;
					int csr_index = -1;
					// Only a value with exactly three parts is looked up; anything else falls back
					// to the local option below.
					if (results.Length == 3)
					{
						// The file name is compared case-insensitively through ToUpper, while the
						// namespace path and the entry name must match exactly.
						string filename = results[0].ToUpper();
						string path = results[1];
						string name = results[2];
						ProjectResourceHolder rf;
						for (int nRF=0; nRF<comboBox_ProjectResource.Items.Count; nRF++)
						{
							rf = (ProjectResourceHolder)comboBox_ProjectResource.Items[nRF];
							if (rf.NSPath == path)
							{
								rf_index = nRF;
								csr = rf.CursorResources;
								for (int nCSR=0; nCSR<csr.Count; nCSR++)
								{
									if (csr[nCSR].Name == name)
									{
										if (csr[nCSR].Filename.ToUpper() == filename)
										{
											// Adds one because list index 0 is "(none)"; a match
											// at csr[2] selects list index 3.
											csr_index = nCSR + 1;
											found = true;
											break;
										}
									}
								}
								if (found)
									break;
							}
						}
					}
					
					if (found)
					{
						// Order matters: checking the radio and changing the combo both make the
						// combo handler repopulate the list, so the list selection is set last or
						// it would be overwritten.
						radioButton_Project.Checked = true;
						comboBox_ProjectResource.SelectedIndex = rf_index;
						listBox_Resources.SelectedIndex = csr_index;
					}
					else
					{
						radioButton_Local.Checked = true;
					}
					
				}
				else
				{
					// Any value without a semicolon is treated as a cursor file path and loaded
					// for preview.
					_LocalValue = _Value;
					LoadLocalCursor();
				}
				
				//Execute Windows Form
				return (ShowDialog()==DialogResult.OK);
			}
			
			/// <summary>
			/// Adds .resx items to the combo and recurses into folders. An item whose Document is
			/// null or throws counts as a folder, and the namespace and file path grow by the item
			/// name, e.g. folder "Res" under "MyApp" gives "MyApp.Res" and "...\Res".
			/// </summary>
			private void GetProjectResources(EnvDTE.ProjectItem pi, string NamespacePath, string FilePath)
			{
				string ext = System.IO.Path.GetExtension(pi.Name);
				// GetExtension returns the extension with its dot, and the comparison is exact, so
				// only ".resx" in lower case is matched.
				if (ext == ".resx")
				{
					//add resource file
					comboBox_ProjectResource.Items.Add(new ProjectResourceHolder(pi, pi.Name, NamespacePath, FilePath));
				}
				else
				{
					//check to see if it's a folder
					Object doc = null;
					try
					{
						doc = pi.Document;
					}
					catch
					{
						doc = null;
					}
					finally
					{
						if (doc == null)
						{
							////Look for subfolders
							EnvDTE.ProjectItems pis = pi.ProjectItems;
							System.Collections.IEnumerator myEnum = pis.GetEnumerator();
							while (myEnum.MoveNext()) 
							{
								// have to get project resource files 
								EnvDTE.ProjectItem subpi = (EnvDTE.ProjectItem)(myEnum.Current);
								GetProjectResources(subpi, NamespacePath + "." + pi.Name, FilePath + "\\" + pi.Name);
							}
						}
					}
					//else, do nothing
				}
			}
			
			/// <summary>
			/// Releases the previous cursor and handle, loads _LocalValue from file, and previews
			/// the result. On failure it reports the error and clears _LocalValue; an empty path
			/// just clears the preview.
			/// </summary>
			private void LoadLocalCursor()
			{
				// The preview control stops referring to the old cursor before that cursor is
				// disposed.
				pictureBox_PreviewArea.Cursor = System.Windows.Forms.Cursors.Arrow;
				if (_LocalCursor!=null)
				{
					_LocalCursor.Dispose();
					_LocalCursor = null;
				}
				// The handle loaded before is destroyed first, as Dispose destroys the last one.
				if (_OwnedHandle && _HCursor != IntPtr.Zero)
				{
					ExtCursor.DestroyCursor(_HCursor);
					_HCursor = IntPtr.Zero;
					_OwnedHandle = false;
				}
				
				bool ok=false;
				if (_LocalValue != "")
				{
					try
					{
						// The flags ask Windows to load the image from a file as a cursor, and the
						// zero width and height with the default-size flag give the system cursor
						// size.
						_HCursor = ExtCursor.LoadImage
							(
								IntPtr.Zero, 
								_LocalValue, 
								ExtCursor.IMAGE_CURSOR, 
								0, 
								0, 
								ExtCursor.LR_LOADFROMFILE | ExtCursor.LR_DEFAULTCOLOR | ExtCursor.LR_DEFAULTSIZE
							);
						
						if (_HCursor != IntPtr.Zero)
						{
							_OwnedHandle = true;
							// The Cursor wraps the handle, but the handle stays owned here, which
							// is why _OwnedHandle is set and DestroyCursor is called later.
							_LocalCursor = new Cursor(_HCursor);
							ok = true;
						}
						else
							throw new System.Exception("No handle obtained");
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, "Error Loading Cursor File", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					
					if (ok==false)
					{
						_LocalValue = "";
					}
				}
				
				ShowCursorPreview(_LocalCursor);
			}
			
			/// <summary>
			/// Builds the result from the active option. A project entry becomes
			/// "filename;NSPath;name", and "(none)" or no selection gives an empty value. Setting
			/// DialogResult closes the modal form.
			/// </summary>
			private void button_OK_Click(System.Object sender, System.EventArgs e)
			{
				if (radioButton_Local.Checked)
				{
					_Value = _LocalValue;
				}
				else if ((comboBox_ProjectResource.SelectedIndex > -1) && (listBox_Resources.SelectedIndex > 0))
				{
					ProjectResourceHolder rf = (ProjectResourceHolder)comboBox_ProjectResource.Items[comboBox_ProjectResource.SelectedIndex];
					DesignCursorResources csr = (DesignCursorResources)listBox_Resources.Items[listBox_Resources.SelectedIndex];
					_Value = csr.Filename + ";" + rf.NSPath + ";" + csr.Name;
				}
				else
				{
					_Value = "";
				}
				DialogResult = DialogResult.OK;
			}
			
			private void button_ImportLocal_Click(System.Object sender, System.EventArgs e)
			{
				// A cancelled file dialog leaves the current local cursor unchanged.
				if (OpenFileDialog.ShowDialog() == DialogResult.OK)
				{
					_LocalValue = OpenFileDialog.FileName;
					LoadLocalCursor();
				}
			}
			
			private void button_ClearLocal_Click(System.Object sender, System.EventArgs e)
			{
				_LocalValue = "";
				LoadLocalCursor();
			}
			
			/// <summary>
			/// Acts only when this radio becomes checked, so the unchecked event from the radio
			/// switch is ignored.
			/// </summary>
			private void radioButton_Local_CheckedChanged(System.Object sender, System.EventArgs e)
			{
				if (_InternalChange==false)
				{
					if (radioButton_Local.Checked)
					{
						panel_ProjectResource.Enabled = false;
						panel_LocalResourceButtons.Enabled = true;
						// The Control back colour makes the list look disabled together with its
						// panel.
						listBox_Resources.BackColor = SystemColors.Control;
						// Loads the file only when a path is known but no cursor object exists
						// yet; otherwise it just shows the cursor already loaded, or nothing.
						if ((_LocalCursor==null) && (_LocalValue != ""))
							LoadLocalCursor();
						else
							ShowCursorPreview(_LocalCursor);
					}
				}
			}
			
			private void radioButton_Project_CheckedChanged(System.Object sender, System.EventArgs e)
			{
				if (_InternalChange==false)
				{
					if (radioButton_Project.Checked)
					{
						panel_LocalResourceButtons.Enabled = false;
						panel_ProjectResource.Enabled = true;
						listBox_Resources.BackColor = SystemColors.Window;
						// Reuses the combo handler to refill the list and restore the remembered
						// selection.
						comboBox_ProjectResource_SelectedIndexChanged(null, null);
					}
				}
			}
			
			/// <summary>
			/// Saves and restores _InternalChange instead of clearing it, so a caller that already
			/// suppresses handlers stays suppressed. Clearing the list then cannot trigger the
			/// selection handler.
			/// </summary>
			private void LoadProjectResourceFiles()
			{
				bool oldInternalChange = _InternalChange;
				_InternalChange = true;
				
				//load subcursors from file
				listBox_Resources.BeginUpdate();
				listBox_Resources.Items.Clear();
				// Index 0 is always the "(none)" entry, so cursor entries start at 1.
				listBox_Resources.Items.Add("(none)");
				
				if (comboBox_ProjectResource.SelectedIndex != -1)
				{
					ProjectResourceHolder rf = (ProjectResourceHolder)comboBox_ProjectResource.Items[comboBox_ProjectResource.SelectedIndex];
					foreach (DesignCursorResources c in rf.CursorResources)
					{
						listBox_Resources.Items.Add(c);
					}
					listBox_Resources.EndUpdate();
				}
				listBox_Resources.EndUpdate();
				
				_InternalChange = oldInternalChange;
			}
			
			private void comboBox_ProjectResource_SelectedIndexChanged(System.Object sender, System.EventArgs e)
			{
				if (_InternalChange == false)
				{
					if (radioButton_Project.Checked)
					{
						LoadProjectResourceFiles();
						if (comboBox_ProjectResource.SelectedIndex != -1)
						{
							ProjectResourceHolder rf = (ProjectResourceHolder)comboBox_ProjectResource.Items[comboBox_ProjectResource.SelectedIndex];
							if (rf.CursorResources.Count == 0)
							{
								ShowCursorPreview(null);
							}
							else
							{
								// Each resource file remembers its own list selection; -1 means
								// none yet, and the first cursor entry is chosen.
								if (rf._SelectedIndex == -1)
									rf._SelectedIndex = 1; //0 is always (none)
								listBox_Resources.SelectedIndex = rf._SelectedIndex;
							}
						}
						else
						{
							ShowCursorPreview(null);
						}
					}
				}
			}
			
			private void listBox_Resources_SelectedIndexChanged(System.Object sender, System.EventArgs e)
			{
				if (_InternalChange == false)
				{
					if (radioButton_Project.Checked)
					{
						// Index 0 ("(none)") or -1 clears the preview.
						if (listBox_Resources.SelectedIndex < 1)
						{
							ShowCursorPreview(null);
						}
						else
						{
							DesignCursorResources c;
							c = (DesignCursorResources)listBox_Resources.Items[listBox_Resources.SelectedIndex];
							
							ShowCursorPreview(c.Cursor);
						}
						
						if (comboBox_ProjectResource.SelectedIndex != -1)
						{
							ProjectResourceHolder rf = (ProjectResourceHolder)comboBox_ProjectResource.Items[comboBox_ProjectResource.SelectedIndex];
							// Stores the selection on the current file so switching files and back
							// restores it.
							rf._SelectedIndex = listBox_Resources.SelectedIndex;
						}
					}
				}
			}
			
			/// <summary>
			/// Disposes the previous preview bitmap and draws the given cursor onto a new ARGB
			/// bitmap over the window colour. It also sets the preview control's cursor so hovering
			/// shows it live; null resets to the arrow with no image.
			/// </summary>
			private void ShowCursorPreview(Cursor SelectedCursor)
			{
				if (pictureBox_PreviewArea.Image != null)
				{
					Bitmap b = (Bitmap)pictureBox_PreviewArea.Image;
					pictureBox_PreviewArea.Image = null;
					b.Dispose();
				}
				
				if (SelectedCursor != null)
				{
					pictureBox_PreviewArea.Cursor = SelectedCursor;
					
					Bitmap b;
					Graphics g;
					Rectangle r;
					b = new Bitmap(SelectedCursor.Size.Width, SelectedCursor.Size.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
					
					g = Graphics.FromImage(b);
					r = new Rectangle(0, 0, SelectedCursor.Size.Width, SelectedCursor.Size.Height);
					
					g.FillRectangle(SystemBrushes.Window, r);
					SelectedCursor.Draw(g, r);
					g.Flush();
					g.Dispose();
					
					/*
					 * I decided to draw the cursor onto a bitmap
					 * manually so I don't have to mess with the dispose code for
					 * the icon.
					 */
					pictureBox_PreviewArea.Image = b;
				}
				else
				{
					pictureBox_PreviewArea.Cursor = System.Windows.Forms.Cursors.Arrow;
				}
			}
			
			private void listBox_Resources_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
			{
				// The "(none)" row only needs text height plus 2.
				if (e.Index==0)
				{
					e.ItemHeight=_TextHeight+2;
				}
				else
				{
					// Cursor rows fit the thumbnail plus 5 or the text, whichever is taller; with
					// text 15 and a cursor 32 high, the row is 37.
					e.ItemHeight=Math.Max(_CursorSize.Height+5, _TextHeight+2);
				}
			}
			
			private void listBox_Resources_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
			{
				if (e.Index > -1)
				{
					Brush b = SystemBrushes.WindowText;
					Pen p = SystemPens.WindowText;
					
					// A disabled project panel greys every row regardless of selection.
					if (panel_ProjectResource.Enabled==false)
					{
						e.Graphics.FillRectangle(SystemBrushes.Control, e.Bounds);
						b = SystemBrushes.GrayText;
						p = SystemPens.GrayText;
					}
					else if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
					{
						e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
						b = SystemBrushes.HighlightText;
					}
					else
					{
						e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
					}
					
					Rectangle r;
					
					if (e.Index==0)
					{
						r = new Rectangle(new Point(e.Bounds.X + 2, e.Bounds.Y), new Size(e.Bounds.Width - 2, e.Bounds.Height));
						//draw text
						e.Graphics.DrawString("(none)", listBox_Resources.Font, b, r, _StringFormat);
					}
					else
					{
						DesignCursorResources csr = (DesignCursorResources)listBox_Resources.Items[e.Index];
						// The thumbnail sits 2 pixels in from the row's corner with the size of
						// _CursorSize, and the name text starts 5 pixels past its width.
						r = new Rectangle(new Point(e.Bounds.X + 2, e.Bounds.Y + 2), _CursorSize);
						e.Graphics.FillRectangle(SystemBrushes.ControlLight, r);
						e.Graphics.DrawRectangle(p, r);
						
						if (csr.Cursor != null)
						{
							csr.Cursor.DrawStretched(e.Graphics, r);
							
							if (panel_ProjectResource.Enabled==false)
							{
								// Fades the drawn cursor so it matches the greyed text.
								e.Graphics.FillRectangle(_FadeBrush, r);
							}
						}
						
						r = new Rectangle(new Point(e.Bounds.X + _CursorSize.Width + 5, e.Bounds.Y), new Size(e.Bounds.Width - (_CursorSize.Width + 5), e.Bounds.Height));
						//draw text
						e.Graphics.DrawString(csr.Name, listBox_Resources.Font, b, r, _StringFormat);
					}
				}
			}
			
			/// <summary>
			/// Native cleanup runs once, guarded by _Disposed, whether or not disposing is true;
			/// the managed components container is disposed only when disposing.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				//Don't need to duplicate
				if (_Disposed==false)
				{
					if (_FadeBrush != null)
					{
						_FadeBrush.Dispose();
						_FadeBrush = null;
					}
					if (_LocalCursor != null)
					{
						_LocalCursor.Dispose();
						_LocalCursor = null;
					}
					// The Cursor object is disposed first, then the handle created by LoadImage is
					// destroyed if it was created here.
					if (_OwnedHandle)
					{
						if (_HCursor != IntPtr.Zero)
							ExtCursor.DestroyCursor(_HCursor);
					}
					_Disposed = true;
				}
				if (disposing)
				{
					if (components != null)
					{
						//shouldn't be anything in components
						components.Dispose();
					}
				}
				base.Dispose(disposing);
			}
			
			//Required by the Windows Form Designer
			private System.ComponentModel.IContainer components;
			private System.Windows.Forms.Panel panel_Buttons;
			private System.Windows.Forms.Button button_Cancel;
			private System.Windows.Forms.Button button_OK;
			private System.Windows.Forms.OpenFileDialog OpenFileDialog;
			private System.Windows.Forms.Panel panel_Resources;
			private System.Windows.Forms.Panel panel_Preview;
			private System.Windows.Forms.GroupBox groupBox_Resources;
			private System.Windows.Forms.RadioButton radioButton_Local;
			private System.Windows.Forms.Panel panel_LocalResourceButtons;
			private System.Windows.Forms.Button button_ImportLocal;
			private System.Windows.Forms.Button button_ClearLocal;
			private System.Windows.Forms.Panel panel_Spacer1;
			private System.Windows.Forms.RadioButton radioButton_Project;
			private System.Windows.Forms.Panel panel_ProjectResource;
			private System.Windows.Forms.ComboBox comboBox_ProjectResource;
			private System.Windows.Forms.ListBox listBox_Resources;
			private System.Windows.Forms.Panel panel_Spacer2;
			private System.Windows.Forms.Panel panel_ProjectResourceButtons;
			private System.Windows.Forms.Button button_ImportProjectResource;
			private System.Windows.Forms.Label label_Preview;
			private System.Windows.Forms.Label label_PreviewInstruction;
			private System.Windows.Forms.Panel panel_PreviewHolder;
			private System.Windows.Forms.PictureBox pictureBox_PreviewArea;
			
			
			// NOTE: The following procedure is required by the Windows Form Designer
			// It can be modified using the Windows Form Designer.  
			// Do not modify it using the code editor.
			private void InitializeComponent()
			{
				this.panel_Buttons = new System.Windows.Forms.Panel();
				this.button_Cancel = new System.Windows.Forms.Button();
				this.button_OK = new System.Windows.Forms.Button();
				this.OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
				this.panel_Resources = new System.Windows.Forms.Panel();
				this.groupBox_Resources = new System.Windows.Forms.GroupBox();
				this.panel_ProjectResource = new System.Windows.Forms.Panel();
				this.listBox_Resources = new System.Windows.Forms.ListBox();
				this.panel_Spacer2 = new System.Windows.Forms.Panel();
				this.comboBox_ProjectResource = new System.Windows.Forms.ComboBox();
				this.panel_ProjectResourceButtons = new System.Windows.Forms.Panel();
				this.button_ImportProjectResource = new System.Windows.Forms.Button();
				this.radioButton_Project = new System.Windows.Forms.RadioButton();
				this.panel_LocalResourceButtons = new System.Windows.Forms.Panel();
				this.button_ClearLocal = new System.Windows.Forms.Button();
				this.panel_Spacer1 = new System.Windows.Forms.Panel();
				this.button_ImportLocal = new System.Windows.Forms.Button();
				this.radioButton_Local = new System.Windows.Forms.RadioButton();
				this.panel_Preview = new System.Windows.Forms.Panel();
				this.panel_PreviewHolder = new System.Windows.Forms.Panel();
				this.pictureBox_PreviewArea = new System.Windows.Forms.PictureBox();
				this.label_Preview = new System.Windows.Forms.Label();
				this.label_PreviewInstruction = new System.Windows.Forms.Label();
				this.panel_Buttons.SuspendLayout();
				this.panel_Resources.SuspendLayout();
				this.groupBox_Resources.SuspendLayout();
				this.panel_ProjectResource.SuspendLayout();
				this.panel_ProjectResourceButtons.SuspendLayout();
				this.panel_LocalResourceButtons.SuspendLayout();
				this.panel_Preview.SuspendLayout();
				this.panel_PreviewHolder.SuspendLayout();
				((System.ComponentModel.ISupportInitialize)(this.pictureBox_PreviewArea)).BeginInit();
				this.SuspendLayout();
				//
				//panel_Buttons
				//
				this.panel_Buttons.Controls.Add(this.button_Cancel);
				this.panel_Buttons.Controls.Add(this.button_OK);
				this.panel_Buttons.Dock = System.Windows.Forms.DockStyle.Bottom;
				this.panel_Buttons.Location = new System.Drawing.Point(0, 384);
				this.panel_Buttons.Name = "panel_Buttons";
				this.panel_Buttons.Size = new System.Drawing.Size(637, 36);
				this.panel_Buttons.TabIndex = 2;
				//
				//button_Cancel
				//
				this.button_Cancel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
				this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				this.button_Cancel.Location = new System.Drawing.Point(557, 4);
				this.button_Cancel.Name = "button_Cancel";
				this.button_Cancel.Size = new System.Drawing.Size(75, 23);
				this.button_Cancel.TabIndex = 1;
				this.button_Cancel.Text = "Cancel";
				this.button_Cancel.UseVisualStyleBackColor = true;
				//
				//button_OK
				//
				this.button_OK.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
				this.button_OK.Location = new System.Drawing.Point(477, 4);
				this.button_OK.Name = "button_OK";
				this.button_OK.Size = new System.Drawing.Size(75, 23);
				this.button_OK.TabIndex = 0;
				this.button_OK.Text = "OK";
				this.button_OK.UseVisualStyleBackColor = true;
				this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
				//
				//OpenFileDialog
				//
				this.OpenFileDialog.Filter = "All Cursors|*.cur;*.ani|Cursor Files|*.cur|Animated Cursor Files|*.ani|All Files|" +
					"*.*";
				this.OpenFileDialog.Title = "Import Cursor File";
				//
				//panel_Resources
				//
				this.panel_Resources.Controls.Add(this.groupBox_Resources);
				this.panel_Resources.Dock = System.Windows.Forms.DockStyle.Left;
				this.panel_Resources.Location = new System.Drawing.Point(0, 0);
				this.panel_Resources.Name = "panel_Resources";
				this.panel_Resources.Padding = new System.Windows.Forms.Padding(6, 4, 6, 2);
				this.panel_Resources.Size = new System.Drawing.Size(256, 384);
				this.panel_Resources.TabIndex = 0;
				//
				//groupBox_Resources
				//
				this.groupBox_Resources.Controls.Add(this.panel_ProjectResource);
				this.groupBox_Resources.Controls.Add(this.radioButton_Project);
				this.groupBox_Resources.Controls.Add(this.panel_LocalResourceButtons);
				this.groupBox_Resources.Controls.Add(this.radioButton_Local);
				this.groupBox_Resources.Dock = System.Windows.Forms.DockStyle.Fill;
				this.groupBox_Resources.Location = new System.Drawing.Point(6, 4);
				this.groupBox_Resources.Name = "groupBox_Resources";
				this.groupBox_Resources.Padding = new System.Windows.Forms.Padding(8, 4, 2, 4);
				this.groupBox_Resources.Size = new System.Drawing.Size(244, 378);
				this.groupBox_Resources.TabIndex = 0;
				this.groupBox_Resources.TabStop = false;
				this.groupBox_Resources.Text = "Resource Context";
				//
				//panel_ProjectResource
				//
				this.panel_ProjectResource.Controls.Add(this.listBox_Resources);
				this.panel_ProjectResource.Controls.Add(this.panel_Spacer2);
				this.panel_ProjectResource.Controls.Add(this.comboBox_ProjectResource);
				this.panel_ProjectResource.Controls.Add(this.panel_ProjectResourceButtons);
				this.panel_ProjectResource.Dock = System.Windows.Forms.DockStyle.Fill;
				this.panel_ProjectResource.Enabled = false;
				this.panel_ProjectResource.Location = new System.Drawing.Point(8, 88);
				this.panel_ProjectResource.Name = "panel_ProjectResource";
				this.panel_ProjectResource.Padding = new System.Windows.Forms.Padding(18, 2, 8, 0);
				this.panel_ProjectResource.Size = new System.Drawing.Size(234, 286);
				this.panel_ProjectResource.TabIndex = 3;
				//
				//listBox_Resources
				//
				this.listBox_Resources.BackColor = System.Drawing.SystemColors.Control;
				this.listBox_Resources.Dock = System.Windows.Forms.DockStyle.Fill;
				this.listBox_Resources.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
				this.listBox_Resources.FormattingEnabled = true;
				this.listBox_Resources.IntegralHeight = false;
				this.listBox_Resources.Items.AddRange(new object[] { "(none)" });
				this.listBox_Resources.Location = new System.Drawing.Point(18, 31);
				this.listBox_Resources.Name = "listBox_Resources";
				this.listBox_Resources.Size = new System.Drawing.Size(208, 224);
				this.listBox_Resources.TabIndex = 2;
				this.listBox_Resources.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox_Resources_DrawItem);
				this.listBox_Resources.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.listBox_Resources_MeasureItem);
				this.listBox_Resources.SelectedIndexChanged += new System.EventHandler(this.listBox_Resources_SelectedIndexChanged);
				//
				//panel_Spacer2
				//
				this.panel_Spacer2.Dock = System.Windows.Forms.DockStyle.Top;
				this.panel_Spacer2.Location = new System.Drawing.Point(18, 23);
				this.panel_Spacer2.Name = "panel_Spacer2";
				this.panel_Spacer2.Size = new System.Drawing.Size(208, 8);
				this.panel_Spacer2.TabIndex = 1;
				//
				//comboBox_ProjectResource
				//
				this.comboBox_ProjectResource.Dock = System.Windows.Forms.DockStyle.Top;
				this.comboBox_ProjectResource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.comboBox_ProjectResource.FormattingEnabled = true;
				this.comboBox_ProjectResource.Location = new System.Drawing.Point(18, 2);
				this.comboBox_ProjectResource.Name = "comboBox_ProjectResource";
				this.comboBox_ProjectResource.Size = new System.Drawing.Size(208, 21);
				this.comboBox_ProjectResource.TabIndex = 0;
				this.comboBox_ProjectResource.SelectedIndexChanged += new System.EventHandler(this.comboBox_ProjectResource_SelectedIndexChanged);
				//
				//panel_ProjectResourceButtons
				//
				this.panel_ProjectResourceButtons.AutoSize = true;
				this.panel_ProjectResourceButtons.Controls.Add(this.button_ImportProjectResource);
				this.panel_ProjectResourceButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
				this.panel_ProjectResourceButtons.Location = new System.Drawing.Point(18, 255);
				this.panel_ProjectResourceButtons.Name = "panel_ProjectResourceButtons";
				this.panel_ProjectResourceButtons.Padding = new System.Windows.Forms.Padding(0, 4, 0, 4);
				this.panel_ProjectResourceButtons.Size = new System.Drawing.Size(208, 31);
				this.panel_ProjectResourceButtons.TabIndex = 3;
				//
				//button_ImportProjectResource
				//
				this.button_ImportProjectResource.Dock = System.Windows.Forms.DockStyle.Top;
				this.button_ImportProjectResource.Enabled = false;
				this.button_ImportProjectResource.Location = new System.Drawing.Point(0, 4);
				this.button_ImportProjectResource.MaximumSize = new System.Drawing.Size(82, 23);
				this.button_ImportProjectResource.MinimumSize = new System.Drawing.Size(82, 23);
				this.button_ImportProjectResource.Name = "button_ImportProjectResource";
				this.button_ImportProjectResource.Size = new System.Drawing.Size(82, 23);
				this.button_ImportProjectResource.TabIndex = 0;
				this.button_ImportProjectResource.Text = "Import...";
				this.button_ImportProjectResource.UseVisualStyleBackColor = true;
				//
				//radioButton_Project
				//
				this.radioButton_Project.AutoSize = true;
				this.radioButton_Project.Dock = System.Windows.Forms.DockStyle.Top;
				this.radioButton_Project.Location = new System.Drawing.Point(8, 71);
				this.radioButton_Project.Name = "radioButton_Project";
				this.radioButton_Project.Size = new System.Drawing.Size(234, 17);
				this.radioButton_Project.TabIndex = 2;
				this.radioButton_Project.TabStop = true;
				this.radioButton_Project.Text = "&Project resource file:";
				this.radioButton_Project.UseVisualStyleBackColor = true;
				this.radioButton_Project.CheckedChanged += new System.EventHandler(this.radioButton_Project_CheckedChanged);
				//
				//panel_LocalResourceButtons
				//
				this.panel_LocalResourceButtons.AutoSize = true;
				this.panel_LocalResourceButtons.Controls.Add(this.button_ClearLocal);
				this.panel_LocalResourceButtons.Controls.Add(this.panel_Spacer1);
				this.panel_LocalResourceButtons.Controls.Add(this.button_ImportLocal);
				this.panel_LocalResourceButtons.Dock = System.Windows.Forms.DockStyle.Top;
				this.panel_LocalResourceButtons.Enabled = false;
				this.panel_LocalResourceButtons.Location = new System.Drawing.Point(8, 34);
				this.panel_LocalResourceButtons.Name = "panel_LocalResourceButtons";
				this.panel_LocalResourceButtons.Padding = new System.Windows.Forms.Padding(18, 2, 8, 12);
				this.panel_LocalResourceButtons.Size = new System.Drawing.Size(234, 37);
				this.panel_LocalResourceButtons.TabIndex = 1;
				//
				//button_ClearLocal
				//
				this.button_ClearLocal.Dock = System.Windows.Forms.DockStyle.Top;
				this.button_ClearLocal.Location = new System.Drawing.Point(118, 2);
				this.button_ClearLocal.MaximumSize = new System.Drawing.Size(82, 23);
				this.button_ClearLocal.MinimumSize = new System.Drawing.Size(82, 23);
				this.button_ClearLocal.Name = "button_ClearLocal";
				this.button_ClearLocal.Size = new System.Drawing.Size(82, 23);
				this.button_ClearLocal.TabIndex = 2;
				this.button_ClearLocal.Text = "Clear";
				this.button_ClearLocal.UseVisualStyleBackColor = true;
				this.button_ClearLocal.Click += new System.EventHandler(this.button_ClearLocal_Click);
				//
				//panel_Spacer1
				//
				this.panel_Spacer1.Dock = System.Windows.Forms.DockStyle.Left;
				this.panel_Spacer1.Location = new System.Drawing.Point(100, 2);
				this.panel_Spacer1.Name = "panel_Spacer1";
				this.panel_Spacer1.Size = new System.Drawing.Size(18, 23);
				this.panel_Spacer1.TabIndex = 1;
				//
				//button_ImportLocal
				//
				this.button_ImportLocal.Dock = System.Windows.Forms.DockStyle.Left;
				this.button_ImportLocal.Location = new System.Drawing.Point(18, 2);
				this.button_ImportLocal.MaximumSize = new System.Drawing.Size(82, 23);
				this.button_ImportLocal.MinimumSize = new System.Drawing.Size(82, 23);
				this.button_ImportLocal.Name = "button_ImportLocal";
				this.button_ImportLocal.Size = new System.Drawing.Size(82, 23);
				this.button_ImportLocal.TabIndex = 0;
				this.button_ImportLocal.Text = "Import...";
				this.button_ImportLocal.UseVisualStyleBackColor = true;
				this.button_ImportLocal.Click += new System.EventHandler(this.button_ImportLocal_Click);
				//
				//radioButton_Local
				//
				this.radioButton_Local.AutoSize = true;
				this.radioButton_Local.Dock = System.Windows.Forms.DockStyle.Top;
				this.radioButton_Local.Location = new System.Drawing.Point(8, 17);
				this.radioButton_Local.Name = "radioButton_Local";
				this.radioButton_Local.Size = new System.Drawing.Size(234, 17);
				this.radioButton_Local.TabIndex = 0;
				this.radioButton_Local.TabStop = true;
				this.radioButton_Local.Text = "&Local resource:";
				this.radioButton_Local.UseVisualStyleBackColor = true;
				this.radioButton_Local.CheckedChanged += new System.EventHandler(this.radioButton_Local_CheckedChanged);
				//
				//panel_Preview
				//
				this.panel_Preview.Controls.Add(this.panel_PreviewHolder);
				this.panel_Preview.Controls.Add(this.label_Preview);
				this.panel_Preview.Controls.Add(this.label_PreviewInstruction);
				this.panel_Preview.Dock = System.Windows.Forms.DockStyle.Fill;
				this.panel_Preview.Location = new System.Drawing.Point(256, 0);
				this.panel_Preview.Name = "panel_Preview";
				this.panel_Preview.Padding = new System.Windows.Forms.Padding(4, 4, 4, 6);
				this.panel_Preview.Size = new System.Drawing.Size(381, 384);
				this.panel_Preview.TabIndex = 1;
				//
				//panel_PreviewHolder
				//
				this.panel_PreviewHolder.Controls.Add(this.pictureBox_PreviewArea);
				this.panel_PreviewHolder.Dock = System.Windows.Forms.DockStyle.Fill;
				this.panel_PreviewHolder.Location = new System.Drawing.Point(4, 17);
				this.panel_PreviewHolder.Name = "panel_PreviewHolder";
				this.panel_PreviewHolder.Padding = new System.Windows.Forms.Padding(0, 4, 4, 4);
				this.panel_PreviewHolder.Size = new System.Drawing.Size(373, 348);
				this.panel_PreviewHolder.TabIndex = 2;
				//
				//pictureBox_PreviewArea
				//
				this.pictureBox_PreviewArea.BackColor = System.Drawing.SystemColors.AppWorkspace;
				this.pictureBox_PreviewArea.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
				this.pictureBox_PreviewArea.Dock = System.Windows.Forms.DockStyle.Fill;
				this.pictureBox_PreviewArea.Location = new System.Drawing.Point(0, 4);
				this.pictureBox_PreviewArea.Name = "pictureBox_PreviewArea";
				this.pictureBox_PreviewArea.Size = new System.Drawing.Size(369, 340);
				this.pictureBox_PreviewArea.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
				this.pictureBox_PreviewArea.TabIndex = 0;
				this.pictureBox_PreviewArea.TabStop = false;
				//
				//label_Preview
				//
				this.label_Preview.AutoSize = true;
				this.label_Preview.Dock = System.Windows.Forms.DockStyle.Top;
				this.label_Preview.Location = new System.Drawing.Point(4, 4);
				this.label_Preview.Name = "label_Preview";
				this.label_Preview.Size = new System.Drawing.Size(48, 13);
				this.label_Preview.TabIndex = 0;
				this.label_Preview.Text = "Preview:";
				//
				//label_PreviewInstruction
				//
				this.label_PreviewInstruction.AutoEllipsis = true;
				this.label_PreviewInstruction.Dock = System.Windows.Forms.DockStyle.Bottom;
				this.label_PreviewInstruction.Location = new System.Drawing.Point(4, 365);
				this.label_PreviewInstruction.Name = "label_PreviewInstruction";
				this.label_PreviewInstruction.Size = new System.Drawing.Size(373, 13);
				this.label_PreviewInstruction.TabIndex = 1;
				this.label_PreviewInstruction.Text = "Position mouse over the preview area to see a preview of the cursor.";
				//
				//ExtCursorResourceEditorDialog
				//
				this.AcceptButton = this.button_OK;
				this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				this.CancelButton = this.button_Cancel;
				this.ClientSize = new System.Drawing.Size(637, 420);
				this.ControlBox = false;
				this.Controls.Add(this.panel_Preview);
				this.Controls.Add(this.panel_Resources);
				this.Controls.Add(this.panel_Buttons);
				this.MaximizeBox = false;
				this.MinimizeBox = false;
				this.MinimumSize = new System.Drawing.Size(600, 400);
				this.Name = "ExtCursorResourceEditorDialog";
				this.ShowInTaskbar = false;
				this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
				this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
				this.Text = "Select Resource";
				this.panel_Buttons.ResumeLayout(false);
				this.panel_Resources.ResumeLayout(false);
				this.groupBox_Resources.ResumeLayout(false);
				this.groupBox_Resources.PerformLayout();
				this.panel_ProjectResource.ResumeLayout(false);
				this.panel_ProjectResource.PerformLayout();
				this.panel_ProjectResourceButtons.ResumeLayout(false);
				this.panel_LocalResourceButtons.ResumeLayout(false);
				this.panel_Preview.ResumeLayout(false);
				this.panel_Preview.PerformLayout();
				this.panel_PreviewHolder.ResumeLayout(false);
				((System.ComponentModel.ISupportInitialize)(this.pictureBox_PreviewArea)).EndInit();
				this.ResumeLayout(false);
			}
			#endregion
		}
		//end dialog class
	}
}
