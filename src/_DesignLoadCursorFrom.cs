using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

namespace ExtCursors
{
	/// <summary>
	/// Enumeration for identifying what type of work is being done with the cursor when   
	/// it is placed in the InitializeComponents() method as its been placed in a Designer.cs file.
	/// This is used to determine if a .resx file is to be loaded.  If it is a LocalResource, that means
	/// the .resx would be loaded based on the class name, if it is ResxResource, that means the cursor
	/// will be loaded from a .resx file provided, if Given is .resx file has 1 and only 1 cursor in the
	/// file and that is the cursor to be used. Moving 
	/// in to the ExtCursorCreation constructor we then have a File option, where we allow the
	/// cursor to be loaded from a file, and a None option where the cursor is not loaded.  This
	/// may be possible in the RuntimeCreated and RuntimeCreatedResxResource where a designer class
	/// provides the logic for those types ... rather than inside the control's intilialization code.
	/// </summary>
	internal enum _DesignLoadCursorFrom
	{
		/// <summary>
		/// The members are implicitly numbered from 0 in declaration order, so inserting or
		/// reordering members changes the number any stored value maps to.
		/// </summary>
		LocalResource,
		ResxResource,
		File,
		None,
		RuntimeCreated,
		RuntimeCreatedResxResource,
		FromImage,
	}
}
