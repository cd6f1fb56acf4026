/*
 * Process-wide cache of native cursor handles, so that ExtCursor objects loading the same cursor
 * at the same size share one handle. Each handle is keyed by a text built from the size options
 * and the cursor source. The repository records which ExtCursor uses which handle and, for each
 * handle, its list of users. When the last user detaches for good, the handle is queued as unused
 * and is destroyed either at once or on the next DestroyUnusedHandles call, which also drops it
 * from the cache. Disposing or finalizing destroys every cached handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;

namespace ExtCursors
{
    [DesignTimeVisible(false)]
    [ToolboxItem(false)]
    public sealed class ExtCursorsSharedRepository : IComponent
    {
        /// <summary>
        /// Lock object guarding creation, the finalizer and disposal. The volatile instance field
        /// lets the outer null checks skip the lock once the instance exists.
        /// </summary>
        private static Object _SyncRoot = new Object();
        private static volatile ExtCursorsSharedRepository _Instance = null;
        //details
        private Dictionary<string, IntPtr> _HCursorDictionary;
        /// <summary>
        /// Maps each ExtCursor to the handle it currently uses; an ExtCursor has at most one entry.
        /// </summary>
        private Dictionary<ExtCursor, IntPtr> _HandleUsedDictionary;
        /// <summary>
        /// Reverse map from a handle to all ExtCursor objects using it. An empty list means the
        /// handle may be queued for destruction.
        /// </summary>
        private Dictionary<IntPtr, List<ExtCursor>> _HandleUsedByDictionary;
        /// <summary>
        /// Handles with no remaining users that have not yet been destroyed. A handle leaves this
        /// list when it is destroyed successfully or when a new user picks it up again from the
        /// cache.
        /// </summary>
        private List<IntPtr> _UnusedHandles;
        private bool _DropUnusedHandlesImmediately = false;

        //Singleton pattern
        private ExtCursorsSharedRepository()
        {
            this._HCursorDictionary = new Dictionary<string, IntPtr>();
            this._HandleUsedDictionary = new Dictionary<ExtCursor, IntPtr>();
            this._HandleUsedByDictionary = new Dictionary<IntPtr, List<ExtCursor>>();
            this._UnusedHandles = new List<IntPtr>();
        }
        public static ExtCursorsSharedRepository Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (_SyncRoot)
                    {
                        if (_Instance == null)
                            _Instance = new ExtCursorsSharedRepository();
                    }
                }
                return _Instance;
            }
        }
        internal static bool Exists
        {
            get
            {
                // Checks once without the lock and again under it, so a creation in progress on
                // another thread is waited for before answering false.
                bool _Exists = (_Instance != null);
                if (!_Exists)
                {
                    lock (_SyncRoot)
                    {
                        _Exists = (_Instance != null);
                    }
                }
                return _Exists;
            }
        }

        //Prepare dispose
        ~ExtCursorsSharedRepository()
        {
            // Destroys every cached handle and clears the instance, so the next Instance read
            // builds a new repository.
            if (_Instance != null)
            {
                lock (_SyncRoot)
                {
                    if (_Instance != null)
                    {
                        this.DisposeCursorHandles();
                        _Instance = null;
                    }
                }
            }
        }

        //public Functions
        internal bool AssignSharedHandle(ExtCursor Target, bool DefaultSize, Size PreferredSize, Assembly Assy)
        {
            // When Target.SharedHandle is false, nothing changes and false is returned.
            if (!Target.SharedHandle)
            {
                return false;
            }

            bool ret = false;
            string ident = "";
            IntPtr HCursor = IntPtr.Zero;
            FileStream TempFileStream = null;
            string TempFile = "";
            string Path_;
            switch (Target._LoadFrom)
            {
                case _DesignLoadCursorFrom.File:
                    // The cache key joins the default-size flag, the preferred size and the
                    // source. For example, DefaultSize true, 32 by 32 and path c:\a.cur give
                    // True;32,32;C:\A.CUR. The path is upper-cased so that paths differing only in
                    // case share a handle.
                    ident = DefaultSize.ToString() + ";" + PreferredSize.Width.ToString() + "," + PreferredSize.Height.ToString() + ";" + Target.LocalPath.ToUpper();
                    // The target is detached from its previous handle first. With Final false,
                    // that handle is not queued for destruction even if this leaves it with no
                    // users.
                    this.RemovePreviousReferences(Target, false);
                    break;
                case _DesignLoadCursorFrom.ResxResource:
                    ident = DefaultSize.ToString() + ";" + PreferredSize.Width.ToString() + "," + PreferredSize.Height.ToString() + ";" + Target._ResXName + ";" + Target._ResourceName;
                    this.RemovePreviousReferences(Target, false);
                    break;
                case _DesignLoadCursorFrom.RuntimeCreatedResxResource:
                    // Resources built at run time also include the assembly's full name, so equal
                    // ResX and resource names from different assemblies get separate handles.
                    ident = DefaultSize.ToString() + ";" + PreferredSize.Width.ToString() + "," + PreferredSize.Height.ToString() + ";" + Assy.FullName + ";" + Target._ResXName + ";" + Target._ResourceName;
                    this.RemovePreviousReferences(Target, false);
                    break;
                default:
                    return false;
            }

            try
            {
                Path_ = Target.LocalPath;
                if (!this._HCursorDictionary.TryGetValue(ident, out HCursor))
                {
                    if (Target._LoadFrom == _DesignLoadCursorFrom.ResxResource ||
                        Target._LoadFrom == _DesignLoadCursorFrom.RuntimeCreatedResxResource)
                    {
                        Assembly Assysource = Assy;
                        if (Target._LoadFrom == _DesignLoadCursorFrom.ResxResource)
                        {
                            // Design-time ResX resources are read from the entry assembly,
                            // ignoring Assy.
                            Assysource = Assembly.GetEntryAssembly();
                        }
                        ResourceManager resxmanager = new ResourceManager(Target._ResXName, Assysource);
                        byte[] binary = (byte[])resxmanager.GetObject(Target._ResourceName, null);

                        // The resource bytes are written to a temporary file because the handle is
                        // loaded from a file path. The finally block deletes that file whether the
                        // load worked or not.
                        TempFile = Path.GetTempFileName();
                        TempFileStream = new FileStream(TempFile, FileMode.Open, FileAccess.Write, FileShare.None);
                        TempFileStream.Write(binary, 0, binary.Length);
                        TempFileStream.Flush();
                        TempFileStream.Close();
                        TempFileStream.Dispose();
                        TempFileStream = null;
                        Path_ = TempFile;
                    }

                    int Flags = (int)ExtCursor.LoadImageCustom.LR_LOADFROMFILE;
                    if (DefaultSize)
                    {
                        Flags = Flags | (int)ExtCursor.LoadImageCustom.LR_DEFAULTSIZE;
                    }

                    //Load the image from the file
                    HCursor = ExtCursor.LoadImage(IntPtr.Zero,
                        Path_,
                        (int)ExtCursor.LoadCursorType.IMAGE_CURSOR,
                        PreferredSize.Width,
                        PreferredSize.Height,
                        Flags);

                    if (HCursor != IntPtr.Zero)
                    {
                        // Only a nonzero handle is cached and registered. A failed load leaves all
                        // maps untouched and returns false.
                        Target.AssignHCursor(HCursor, false);

                        this._HCursorDictionary.Add(ident, HCursor);
                        this._HandleUsedDictionary.Add(Target, HCursor);
                        List<ExtCursor> TempList = new List<ExtCursor>();
                        TempList.Add(Target);
                        this._HandleUsedByDictionary.Add(HCursor, TempList);
                        ret = true;
                    }
                }
                else
                {
                    // On a cache hit, the target's existing Cursor object is disposed before the
                    // shared handle is assigned.
                    if (Target._Cursor != null)
                        Target._Cursor.Dispose();

                    Target.AssignHCursor(HCursor, false);

                    this._HandleUsedDictionary[Target] = HCursor;
                    this._HandleUsedByDictionary[HCursor].Add(Target);
                    // A handle queued for destruction is in use again.
                    this._UnusedHandles.Remove(HCursor);
                    ret = true;
                }
            }
            catch { }
            finally
            {
                if (TempFileStream != null)
                {
                    TempFileStream.Close();
                    TempFileStream.Dispose();
                }
                if (TempFile != "" && File.Exists(TempFile))
                {
                    try { File.Delete(TempFile); }
                    catch { }
                }
            }

            return ret;
        }
        /// <summary>
        /// Detaches Target from its current handle. Final true is the permanent release that may
        /// queue the handle; false is used just before a new handle is assigned.
        /// </summary>
        internal void RemovePreviousReferences(ExtCursor Target, bool Final)
        {
            IntPtr OldHCursor;
            //find the old reference
            if (this._HandleUsedDictionary.TryGetValue(Target, out OldHCursor))
            {
                this._HandleUsedDictionary.Remove(Target);
                this._HandleUsedByDictionary[OldHCursor].Remove(Target);
                if (Final)
                {
                    //check if we must dispose the handle
                    if (this._HandleUsedByDictionary[OldHCursor].Count == 0)
                    {
                        this._UnusedHandles.Add(OldHCursor);
                        if (this._DropUnusedHandlesImmediately)
                        {
                            this.DestroyUnusedHandles();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Works like RemovePreviousReferences with Final true: the disposed cursor is detached,
        /// and its handle is queued once no user remains.
        /// </summary>
        internal void ExtCursor_Disposed(ExtCursor Target)
        {
            //find the old reference
            IntPtr OldHCursor;
            if (this._HandleUsedDictionary.TryGetValue(Target, out OldHCursor))
            {
                this._HandleUsedDictionary.Remove(Target);
                this._HandleUsedByDictionary[OldHCursor].Remove(Target);
                //check if we must dispose the handle
                if (this._HandleUsedByDictionary[OldHCursor].Count == 0)
                {
                    this._UnusedHandles.Add(OldHCursor);
                    if (this._DropUnusedHandlesImmediately)
                    {
                        this.DestroyUnusedHandles();
                    }
                }
            }
        }
        /// <summary>
        /// Destroys every queued handle. A handle whose destroy call returns false stays queued and
        /// is tried again on the next call.
        /// </summary>
        public void DestroyUnusedHandles()
        {
            List<IntPtr> List2DestroyUnused = new List<IntPtr>();

            //prepare the list
            foreach (IntPtr HandleUnused in this._UnusedHandles)
            {
                // Destroyed handles are collected first because the queue cannot be changed while
                // it is being enumerated.
                if (ExtCursor.DestroyCursor(HandleUnused))
                {
                    List2DestroyUnused.Add(HandleUnused);
                }
            }
            //clear the list
            foreach (IntPtr HandleDestroyed in List2DestroyUnused)
            {
                this._UnusedHandles.Remove(HandleDestroyed);
                this._HandleUsedByDictionary.Remove(HandleDestroyed);
            }
            //forget the cached entries of destroyed handles
            if (this._HCursorDictionary != null)
            {
                // Cache keys pointing to destroyed handles are removed, so a later request for the
                // same source and size loads a new handle rather than reusing a dead one.
                List<string> StaleKeys = new List<string>();
                foreach (KeyValuePair<string, IntPtr> Entry in this._HCursorDictionary)
                {
                    if (List2DestroyUnused.Contains(Entry.Value))
                        StaleKeys.Add(Entry.Key);
                }
                foreach (string StaleKey in StaleKeys)
                {
                    this._HCursorDictionary.Remove(StaleKey);
                }
            }
        }

        //Properties
        public bool DestroyUnusedHandlesImmediately
        {
            get
            {
                return this._DropUnusedHandlesImmediately;
            }
            set
            {
                // Switching the option on flushes the handles already queued; switching it off
                // does nothing else.
                if (value != this._DropUnusedHandlesImmediately)
                {
                    this._DropUnusedHandlesImmediately = value;
                    if (this._DropUnusedHandlesImmediately)
                    {
                        this.DestroyUnusedHandles();
                    }
                }
            }
        }

        //Internal Functions
        private void DisposeCursorHandles()
        {
            // The static _Disposed flag is checked again under the lock, so handles are destroyed
            // at most once per process, even when Dispose and the finalizer both run.
            if (!_Disposed)
            {
                lock (_SyncRoot)
                {
                    if (!_Disposed)
                    {
                        // Prepare Dispose
                        if (this._HCursorDictionary != null)
                        {
                            foreach (IntPtr RegCursor in this._HCursorDictionary.Values)
                            {
                                ExtCursor.DestroyCursor(RegCursor);
                            }
                            this._HCursorDictionary = null;
                        }
                        _Disposed = true;
                    }
                }
            }
        }

        #region IComponent Members
        public event EventHandler Disposed;

        /// <summary>
        /// The repository is never sited: reading gives null and setting throws.
        /// </summary>
        public System.ComponentModel.ISite Site
        {
            get
            {
                return null;
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        /// <summary>
        /// Subscribers to Disposed are notified before the handles are destroyed.
        /// </summary>
        public void Dispose()
        {
            if (this.Disposed != null)
            {
                this.Disposed(this, new EventArgs());
            }
            this.DisposeCursorHandles();
        }

        private static bool _Disposed = false;
        #endregion


    }
}
