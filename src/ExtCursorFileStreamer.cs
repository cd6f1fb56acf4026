/*
 * Holds a cursor file's bytes in a serializable form so that designer-generated code can store and
 * rebuild them. The stream constructor copies the whole stream from its start into CursorData and
 * then rewinds the stream. GetObjectData writes the array only when it is non-empty. The
 * serialization constructor restores the array, or falls back to an empty one when no entry can be
 * read.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace ExtCursors
{
	/// <summary>
	/// Class used for serializing cursor files into the InitializeComponents
	/// </summary>
    [Serializable]
	public sealed class ExtCursorFileStreamer : System.Runtime.Serialization.ISerializable
    {
        public byte[] CursorData = new byte[ 0 ];

        public ExtCursorFileStreamer()
        {
        }

		public ExtCursorFileStreamer( System.IO.Stream CursorDataStream )
		{
			if ( CursorDataStream != null )
			{
				// Stream length is a long, so Convert.ToInt32 throws for streams longer than
				// int.MaxValue bytes.
				int iLen = Convert.ToInt32( CursorDataStream.Length ) ;
				CursorData = new byte[ iLen ];
				CursorDataStream.Seek( 0, System.IO.SeekOrigin.Begin  );
				CursorDataStream.Read( CursorData,0,iLen );
				// return to start of stream;
				CursorDataStream.Seek( 0, System.IO.SeekOrigin.Begin );
			}
		}

		[SecurityPermissionAttribute(SecurityAction.LinkDemand, 
			Flags=SecurityPermissionFlag.SerializationFormatter)] 
        public ExtCursorFileStreamer(
			SerializationInfo info, StreamingContext context)
        {
            try 
            {
                CursorData = (byte[])info.GetValue("CursorData", typeof(byte[]));
            } 
            catch 
            {
                // This is reached when GetObjectData skipped an empty array, so an empty holder
                // deserializes back to an empty one.
                CursorData = new byte[0];
            }
        }

		[SecurityPermissionAttribute(SecurityAction.LinkDemand, 
			Flags=SecurityPermissionFlag.SerializationFormatter)] 
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (CursorData.Length != 0) 
            {
                info.AddValue( "CursorData", CursorData, typeof(byte[]));
            }
        }
    }
}
