/*
 * Lets a user sort a WinForms ListView by clicking its column headers, using a component that
 * subscribes to the ListView's ColumnClick event and installs an IComparer as its
 * ListViewItemSorter. Repeated clicks on one column toggle between ascending and descending. A
 * per-column sort mode, exposed to the designer as an extender property on ColumnHeader, picks the
 * nested comparer class used for that column. Each comparer reads subitem text and raises
 * ItemCompare when it cannot parse a value or when the column has no built-in rule. GetFinalResult
 * then flips the sign for descending order and breaks ties on the other columns. The sort arrow is
 * drawn by sending header-control messages that point the header at a two-image list of 9×8 arrow
 * bitmaps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LanlaVel.U4N.Forms
{
    #region ListViewSortManager

    /// <summary>
    /// Provides functions to sort a ListView by clicking on its columns.
    /// </summary>
    [DefaultEvent("ItemCompare")]
    [ProvideProperty("ColumnSortMode", typeof(ColumnHeader))]
    [ToolboxBitmap(typeof(Resources.ResourcesBase), "ListViewSortManager.bmp")]
    public class ListViewSortManager : Component, IExtenderProvider
    {
        #region Win32 API

        // WinAPI Constants

        const int HDI_FORMAT = 0x0004;
        /// <summary>
        /// Win32 header-item mask and format flags, written into HDITEM before HDM_SETITEM is sent
        /// to each header column.
        /// </summary>
        const int HDI_IMAGE = 0x0020;
        const int HDF_LEFT = 0x0000;
        const int HDF_RIGHT = 0x0001;
        const int HDF_CENTER = 0x0002;
        const int HDF_STRING = 0x4000;
        const int HDF_BITMAP_ON_RIGHT = 0x1000;
        const int HDF_IMAGE = 0x0800;

        /// <summary>
        /// ListView and header-control message ids, each built as a base value plus an offset as
        /// the Win32 headers define them.
        /// </summary>
        const int LVM_FIRST = 0x1000;
        const int LVM_GETHEADER = LVM_FIRST + 31;
        const int HDM_FIRST = 0x1200;
        const int HDM_GETIMAGELIST = HDM_FIRST + 9;
        const int HDM_SETIMAGELIST = HDM_FIRST + 8;
        const int HDM_SETITEM = HDM_FIRST + 4;

        // WinAPI Functions

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        static extern nint SendMessage(nint hWnd, int wMsg, nint wParam, nint lParam);

        /// <summary>
        /// This overload passes HDITEM by reference so the marshaller copies the struct to native
        /// memory for HDM_SETITEM.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        static extern nint SendMessage(nint hWnd, int wMsg, nint wParam, ref HDITEM lParam);

        // WinAPI Structures

        struct HDITEM
        {
            /// <summary>
            /// Field order must match the native HDITEM layout because the struct is marshalled as
            /// is. Only mask, fmt and iImage are filled here, and mask tells the header which of
            /// them to read.
            /// </summary>
            public int mask;
            public int cxy;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pszText;
            public nint hbm;
            public int cchTextMax;
            public int fmt;
            public nint lParam;
            public int iImage;
            public int iOrder;
        };

        #endregion

        // Support

        Dictionary<ColumnHeader, ColumnSortMode> _Dictionary;
        /// <summary>
        /// A null sort column with SortOrder.None means nothing has been sorted yet. Both values
        /// survive a change of ListView.
        /// </summary>
        ColumnHeader _SortColumn;
        SortOrder _SortOrder;
        ListView _ListView;
        /// <summary>
        /// Holds exactly two arrows, index 0 ascending and index 1 descending, which
        /// DrawHeaderImages selects with (int)sortOrder - 1.
        /// </summary>
        ImageList _ImageList;
        SortArrowType _SortArrowType;
        bool _UseWaitCursor;
        bool _FullRowSorting;

        // Events

        ItemCompareEventHandler ItemCompareHandlers;
        /// <summary>
        /// Backing delegates for the public events. The nested comparers read ItemCompareHandlers
        /// directly and invoke it only when it is non-null.
        /// </summary>
        SortingEventHandler BeforeSortingHandlers;
        SortingEventHandler AfterSortingHandlers;

        #region Constructors and Destructor

        /// <summary>
        /// Parameterless form used by the designer; a ListView can be assigned later through the
        /// property.
        /// </summary>
        public ListViewSortManager() : this(null) { }

        public ListViewSortManager(ListView listView)
        {
            _Dictionary = [];
            _ImageList = null;
            _SortColumn = null;
            _SortOrder = SortOrder.None;
            _UseWaitCursor = _FullRowSorting = true;
            // Order matters here: the SortArrowType setter creates _ImageList before the ListView
            // setter draws header images, and _Dictionary must exist before the ListView setter
            // prunes it.
            SortArrowType = SortArrowType.Auto;
            ListView = listView;
            // The same cleanup runs from Dispose and from the finalizer, releasing the arrow image
            // list.
            Disposed += new EventHandler(OnComponentDisposed);
        }

        ~ListViewSortManager() => OnComponentDisposed(this, null);

        #endregion

        #region Event Handlers

        /// <summary>
        /// Occurs when two listview items are compared.
        /// </summary>
        public event ItemCompareEventHandler ItemCompare
        {
            add => ItemCompareHandlers += value;
            remove => ItemCompareHandlers -= value;
        }

        /// <summary>
        /// Occurs before the items in a column are sorted.
        /// </summary>
        public event SortingEventHandler BeforeSorting
        {
            add => BeforeSortingHandlers += value;
            remove => BeforeSortingHandlers -= value;
        }

        /// <summary>
        /// Occurs after the items in a column are sorted.
        /// </summary>
        public event SortingEventHandler AfterSorting
        {
            add => AfterSortingHandlers += value;
            remove => AfterSortingHandlers -= value;
        }

        /// <summary>
        /// The wait cursor is applied only when the ListView sits on a form; otherwise
        /// originalCursor stays null and the cursor is left untouched. The column index from the
        /// event goes through Sort(int), so a repeat click toggles the order.
        /// </summary>
        void OnListViewColumnClick(object sender, ColumnClickEventArgs columnClickEventArgs)
        {
            Cursor originalCursor = null;
            if (_UseWaitCursor)
            {
                if (_ListView.FindForm() != null)
                    originalCursor = _ListView.FindForm().Cursor;
            }
            if (originalCursor != null) _ListView.FindForm().Cursor = Cursors.WaitCursor;
            Sort(columnClickEventArgs.Column);
            if (originalCursor != null) _ListView.FindForm().Cursor = originalCursor;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Releases only the arrow image list; the ListView's own image lists are not disposed
        /// here.
        /// </summary>
        void OnComponentDisposed(object sender, EventArgs eventArgs)
        {
            if (_ImageList != null) _ImageList.Dispose();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the currently sorted column, or null.
        /// </summary>
        [Browsable(false)]
        public ColumnHeader SortColumn => _SortColumn;

        /// <summary>
        /// Gets the index of the currently sorted column, or -1.
        /// </summary>
        [Browsable(false)]
        public int SortIndex => CanExtend(_SortColumn) ? _SortColumn.Index : -1;

        /// <summary>
        /// Gets the sort order of the currently sorted column.
        /// </summary>
        [Browsable(false)]
        public SortOrder SortOrder => _SortOrder;

        /// <summary>
        /// Specifies the ListView to be sorted.
        /// </summary>
        [Category("Sorting")]
        [Description("Specifies the ListView to be sorted.")]
        [DefaultValue(null)]
        public ListView ListView
        {
            get => _ListView;
            set
            {
                // Detaching from the old ListView unhooks the click handler, restores its header
                // images and removes the sorter. The remembered sort column and order are kept.
                if (_ListView != null)
                {
                    _ListView.ColumnClick -= new ColumnClickEventHandler(OnListViewColumnClick);
                    DrawHeaderImages(SortArrowType.None, SortOrder.None);
                    SuspendSorting();
                }
                _ListView = value;
                if (_ListView == null)
                {
                    // With no ListView, CanExtend is false for every column, so all stored sort
                    // modes are dropped.
                    _Dictionary.Clear();
                }
                else
                {
                    _ListView.ColumnClick += new ColumnClickEventHandler(OnListViewColumnClick);
                    DrawHeaderImages(_SortArrowType, _SortOrder);
                    // Columns of another ListView are collected first and removed afterwards,
                    // because removing keys while enumerating the dictionary would throw.
                    List<ColumnHeader> deletionQueue = [];
                    foreach (ColumnHeader columnHeader in _Dictionary.Keys)
                    {
                        if (!CanExtend(columnHeader))
                        {
                            deletionQueue.Add(columnHeader);
                        }
                    }
                    foreach (ColumnHeader columnHeader in deletionQueue)
                    {
                        _Dictionary.Remove(columnHeader);
                    }
                }
            }
        }

        /// <summary>
        /// Specifies a value indicating if to compare the subitems of the 
        /// other columns, when two subitems are equal.
        /// </summary>
        [Category("Sorting")]
        [Description("Specifies a value indicating if to compare the subitems of the other columns, when two subitems are equal.")]
        [DefaultValue(true)]
        public bool FullRowSorting
        {
            get => _FullRowSorting;
            set => _FullRowSorting = value;
        }

        /// <summary>
        /// Specifies the type of the sort arrow on the column header.
        /// </summary>
        [Category("Appearance")]
        [Description("Specifies the type of the sort arrow on the column header.")]
        [DefaultValue(SortArrowType.Auto)]
        public SortArrowType SortArrowType
        {
            get => _SortArrowType;
            set
            {
                _SortArrowType = value;
                // The first call builds the 9×8 list with magenta as the transparent colour. Later
                // calls replace both bitmaps, because GetArrowBitmap draws according to the
                // _SortArrowType just assigned.
                if (_ImageList == null)
                {
                    _ImageList = new ImageList
                    {
                        ImageSize = new Size(9, 8),
                        TransparentColor = Color.Magenta
                    };
                    _ImageList.Images.Add(GetArrowBitmap(true));
                    _ImageList.Images.Add(GetArrowBitmap(false));
                }
                else
                {
                    _ImageList.Images[0] = GetArrowBitmap(true);
                    _ImageList.Images[1] = GetArrowBitmap(false);
                }
                // Redraws immediately so a style change shows without waiting for the next sort.
                if (_ListView != null) DrawHeaderImages(_SortArrowType, _SortOrder);
            }
        }

        /// <summary>
        /// Specifies a value indicating if to display a wait cursor during sorting.
        /// </summary>
        [Category("Appearance")]
        [Description("Specifies a value indicating if to display a wait cursor during sorting.")]
        [DefaultValue(true)]
        public bool UseWaitCursor
        {
            get => _UseWaitCursor;
            set => _UseWaitCursor = value;
        }

        /// <summary>
        /// The mode of sorting data in the column.
        /// </summary>
        [Category("Sorting")]
        [Description("The mode of sorting data in the column.")]
        [DefaultValue(ColumnSortMode.CustomWay)]
        public void SetColumnSortMode(ColumnHeader columnHeader, ColumnSortMode columnSortMode)
        {
            // Adds or overwrites the mode for a column. This is the setter half of the
            // ColumnSortMode extender property, so the designer calls it for each ColumnHeader.
            if (_Dictionary.ContainsKey(columnHeader))
                _Dictionary[columnHeader] = columnSortMode;
            else _Dictionary.Add(columnHeader, columnSortMode);
        }

        /// <summary>
        /// The mode of sorting data in the column.
        /// </summary>
        [Category("Sorting")]
        [Description("The mode of sorting data in the column.")]
        [DefaultValue(ColumnSortMode.CustomWay)]
        public ColumnSortMode GetColumnSortMode(ColumnHeader columnHeader) => _Dictionary.ContainsKey(columnHeader) ? _Dictionary[columnHeader] : ColumnSortMode.CustomWay;

        #endregion

        #region Methods

        /// <summary>
        /// Sorts listview items on the column with the specified index. If the 
        /// column index equals SortIndex property, the sort order is toggled.
        /// </summary>
        public void Sort(int sortIndex)
        {
            // An index outside the column range, or a missing ListView, is ignored silently.
            if (_ListView != null && sortIndex >= 0 && sortIndex < _ListView.Columns.Count)
                Sort(_ListView.Columns[sortIndex]);
        }

        /// <summary>
        /// Sorts listview items on the column with the specified index, and with 
        /// the specified sortOrder.
        /// </summary>
        public void Sort(int sortIndex, SortOrder sortOrder)
        {
            if (_ListView != null && sortIndex >= 0 && sortIndex < _ListView.Columns.Count)
                Sort(_ListView.Columns[sortIndex], sortOrder);
        }

        /// <summary>
        /// Sorts listview items on the specified column. If the column is the 
        /// same to column whose index is SortIndex, the sort order is toggled.
        /// </summary>
        public void Sort(ColumnHeader sortColumn)
        {
            // A different column always starts ascending. The same column toggles, and
            // SortOrder.None also toggles to Ascending. For example, clicking column 2 three times
            // gives Ascending, Descending, Ascending.
            SortOrder newSortOrder = SortOrder.Ascending;
            if (sortColumn == _SortColumn)
                newSortOrder = _SortOrder == SortOrder.Ascending ?
                    SortOrder.Descending : SortOrder.Ascending;
            Sort(sortColumn, newSortOrder);
        }

        /// <summary>
        /// Sort listview items on the column with the specified column and sortOrder.
        /// </summary>
        public void Sort(ColumnHeader sortColumn, SortOrder sortOrder)
        {
            // Columns not belonging to the attached ListView are ignored, and no events are raised
            // for them.
            if (CanExtend(sortColumn))
            {
                // BeforeSorting receives the new column and order, while AfterSorting receives the
                // values captured below, i.e. the column and order before this call.
                BeforeSortingHandlers?.Invoke(this, new SortingEventArgs(sortColumn, sortOrder));

                // Save the original sort column and sort order.
                SortingEventArgs oldSortingEventArgs =
                    new(_SortColumn, _SortOrder);

                // Set the new sort column and sort order.
                _SortColumn = sortColumn;
                // Fields are updated before the comparer is built and the arrows are drawn,
                // because both GetFinalResult and SortIndex read them.
                _SortOrder = sortOrder;

                // Set Header Image.
                DrawHeaderImages(_SortArrowType, _SortOrder);

                // Registers the column with the default mode so that a sorted column always has an
                // entry.
                if (!_Dictionary.ContainsKey(_SortColumn))
                    _Dictionary.Add(_SortColumn, ColumnSortMode.CustomWay);

                // Maybe the listview is sorted by SortManager itself.
                if (sortOrder == SortOrder.None)
                {
                    // With no order, the sorter is removed and AfterSorting is not raised.
                    _ListView.ListViewItemSorter = null;
                }
                else
                {
                    // Assigning a new sorter makes the ListView re-sort its items with it.
                    _ListView.ListViewItemSorter = GetItemsComparer(_SortColumn);

                    AfterSortingHandlers?.Invoke(this, oldSortingEventArgs);
                }
            }
        }

        /// <summary>
        /// Removes the custom sorter.
        /// </summary>
        public void SuspendSorting()
        {
            // Items added while the sorter is removed keep their insertion order until
            // ResumeSorting.
            if (_ListView != null) _ListView.ListViewItemSorter = null;
        }

        /// <summary>
        /// Sets the custom sorter.
        /// </summary>
        public void ResumeSorting() => Sort(_SortColumn, _SortOrder);

        /// <summary>
        /// Prepares the ListView control for making multiple changes.
        /// </summary>
        public void BeginUpdate()
        {
            // Pairs with EndUpdate: the sorter is removed for the batch so that each added item is
            // not sorted in on its own.
            if (_ListView != null) _ListView.BeginUpdate();
            SuspendSorting();
        }

        /// <summary>
        /// Ends the update of work of the ListView control.
        /// </summary>
        public void EndUpdate()
        {

            // Re-applies the last column and order, which raises BeforeSorting and AfterSorting
            // again. When no column was ever sorted, CanExtend(null) is false and nothing happens.
            ResumeSorting();
            if (_ListView != null) _ListView.EndUpdate();
        }

        /// <summary>
        /// Reloads the listview header icon.
        /// </summary>
        public void RefreshHeader() => SortArrowType = SortArrowType;

        #endregion

        #region Support Methods

        Bitmap GetArrowBitmap(bool ascending)
        {
            // The bitmap is filled with magenta, the image list's transparent colour, so only the
            // drawn arrow pixels show.
            Bitmap bitmap = new(9, 8);
            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.FillRectangle(Brushes.Magenta, 0, 0, 9, 8);
            // Auto becomes Flat when MiscTools reports Windows XP or newer, and Standard
            // otherwise. None matches no case below and yields a fully transparent bitmap.
            SortArrowType realSortArrowType = _SortArrowType switch
            {
                SortArrowType.Standard or SortArrowType.Flat or SortArrowType.None => _SortArrowType,
                _ => General.MiscTools.IsWindowsXpOrNewer switch
                {
                    true => SortArrowType.Flat,
                    _ => SortArrowType.Standard,
                }
            };
            switch (realSortArrowType)
            {
                // Standard draws a bevelled outline with a light and a dark system pen, giving a
                // raised triangle, up for ascending and down for descending.
                case SortArrowType.Standard:
                    {
                        Pen penLight = SystemPens.ControlLightLight;
                        Pen penDark = SystemPens.ControlDark;
                        if (ascending)
                        {
                            graphics.DrawLine(penLight, 0, 7, 7, 7);
                            graphics.DrawLine(penLight, 7, 7, 4, 0);
                            graphics.DrawLine(penDark, 3, 0, 0, 7);
                        }
                        else
                        {
                            graphics.DrawLine(penLight, 4, 7, 7, 0);
                            graphics.DrawLine(penDark, 3, 7, 0, 0);
                            graphics.DrawLine(penDark, 0, 0, 7, 0);
                        }
                    }
                    break;
                // Flat fills a triangle with horizontal dark lines. Ascending widens from row 1
                // (x=4) to row 5 (x=0..8), so it points up; descending is the mirror image.
                case SortArrowType.Flat:
                    {
                        Pen penDark = SystemPens.ControlDark;
                        if (ascending)
                        {
                            graphics.DrawLine(penDark, 4, 1, 4, 2);
                            graphics.DrawLine(penDark, 3, 2, 5, 2);
                            graphics.DrawLine(penDark, 2, 3, 6, 3);
                            graphics.DrawLine(penDark, 1, 4, 7, 4);
                            graphics.DrawLine(penDark, 0, 5, 8, 5);
                        }
                        else
                        {
                            graphics.DrawLine(penDark, 0, 1, 8, 1);
                            graphics.DrawLine(penDark, 1, 2, 7, 2);
                            graphics.DrawLine(penDark, 2, 3, 6, 3);
                            graphics.DrawLine(penDark, 3, 4, 5, 4);
                            graphics.DrawLine(penDark, 4, 5, 4, 4);
                        }
                    }
                    break;
            }
            // Only the Graphics is disposed here; the image list takes ownership of the returned
            // bitmap.
            graphics.Dispose();
            return bitmap;
        }

        /// <summary>
        /// Add bitmap to listview header items.
        /// </summary>
        void DrawHeaderImages(SortArrowType sortArrowType, SortOrder sortOrder)
        {
            // Reading Handle can fail on a disposed control, so any exception leaves the handles
            // at zero and the method returns without drawing.
            nint hWnd = IntPtr.Zero;
            nint hImageList = IntPtr.Zero;
            try
            {
                hWnd = _ListView.Handle;
                // For None, the ListView's own small image list is put back on the header when it
                // has one; otherwise the arrow list is used.
                hImageList = sortArrowType == SortArrowType.None && _ListView.SmallImageList != null
                    ? _ListView.SmallImageList.Handle
                    : _ImageList.Handle;
            }
            catch { }
            if (hWnd == IntPtr.Zero || hImageList == IntPtr.Zero) return;
            nint hHeader = SendMessage(hWnd, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
            if (hHeader == IntPtr.Zero) return;

            // Replace original header image with empty bitmap.
            // Note: if no small image list, Windows doesn't display sorting arrow.
            if (hImageList != SendMessage(hHeader, HDM_GETIMAGELIST, IntPtr.Zero, IntPtr.Zero))
            {
                SendMessage(hHeader, HDM_SETIMAGELIST, IntPtr.Zero, hImageList);

                // When setting to None, need to reload image of every column to prevent residual.
                if (sortArrowType == SortArrowType.None)
                {
                    // Setting each column to a different index (0 or Images.Count) and then back
                    // forces the column to re-apply its own image. The key is saved first and set
                    // last so the column ends with both original values.
                    foreach (ColumnHeader columnHeader in _ListView.Columns)
                    {
                        string key = columnHeader.ImageKey;
                        int index = columnHeader.ImageIndex;
                        columnHeader.ImageIndex = columnHeader.ImageList == null ? 0 : columnHeader.ImageList.Images.Count;
                        columnHeader.ImageIndex = index;
                        columnHeader.ImageKey = key;
                    }
                }

            }

            // Draw new sort arrow.
            if (sortArrowType != SortArrowType.None)
            {
                // Every column is rewritten: string format plus its text alignment, with iImage -1
                // and no HDF_IMAGE, so any earlier arrow is cleared.
                for (int i = 0; i < _ListView.Columns.Count; ++i)
                {
                    HDITEM hdItem = new()
                    {
                        mask = HDI_IMAGE | HDI_FORMAT,
                        fmt = HDF_STRING,
                        iImage = -1
                    };
                    switch (_ListView.Columns[i].TextAlign)
                    {
                        case HorizontalAlignment.Left:
                            hdItem.fmt |= HDF_LEFT;
                            break;
                        case HorizontalAlignment.Center:
                            hdItem.fmt |= HDF_CENTER;
                            break;
                        case HorizontalAlignment.Right:
                            hdItem.fmt |= HDF_RIGHT;
                            break;
                    }
                    // Only the sorted column gets an image on the right. SortOrder.Ascending (1)
                    // selects image 0 and Descending (2) selects image 1.
                    if (SortIndex == i && sortOrder != SortOrder.None)
                    {
                        hdItem.fmt |= HDF_BITMAP_ON_RIGHT | HDF_IMAGE;
                        hdItem.iImage = (int)sortOrder - 1;
                    }
                    _ = SendMessage(hHeader, HDM_SETITEM, i, ref hdItem);
                }
            }
        }

        /// <summary>
        /// Every comparer funnels its raw result through this method, so descending order is
        /// applied in one place.
        /// </summary>
        int GetFinalResult(int firstResult, ColumnHeader sortColumn, object itemA, object itemB)
        {
            // calculate final result
            if (_SortOrder == SortOrder.Descending)
                firstResult = -firstResult;

            // if sort order equal and full row sorting, compare other columns
            if (_FullRowSorting && firstResult == 0 && sortColumn == _SortColumn)
                for (int i = 0; i < _ListView.Columns.Count && firstResult == 0; i++)
                    if (i != sortColumn.Index)
                        firstResult = GetItemsComparer(_ListView.Columns[i]).Compare(itemA, itemB);
            // The loop stops at the first non-zero column result, so the left-most differing
            // column decides.
            return firstResult;
        }

        /// <summary>
        /// A fresh comparer is built on each call, including for every tie during full-row sorting.
        /// Any mode not listed falls back to case-sensitive text.
        /// </summary>
        IComparer GetItemsComparer(ColumnHeader sortColumn) => GetColumnSortMode(sortColumn) switch
        {
            ColumnSortMode.TextCaseInsensitive => new ListViewSort_TextCaseInsensitive(this, sortColumn),
            ColumnSortMode.DateTime => new ListViewSort_DateTime(this, sortColumn),
            ColumnSortMode.Number => new ListViewSort_Number(this, sortColumn),
            ColumnSortMode.IPAddress => new ListViewSort_IPAddress(this, sortColumn),
            ColumnSortMode.IPv6Address => new ListViewSort_IPv6Address(this, sortColumn),
            ColumnSortMode.CustomWay => new ListViewSort_CustomWay(this, sortColumn),
            _ => new ListViewSort_TextCaseSensitive(this, sortColumn),
        };
        #endregion

        #region IExtenderProvider Members
        /// <summary>
        /// Can the object extend properties.
        /// </summary>
        public bool CanExtend(object component) => component is ColumnHeader columnHeader && _ListView != null && _ListView.Equals(columnHeader.ListView);
        #endregion

        #region Default Item Comparers

        class ListViewSort_TextCaseSensitive(ListViewSortManager sortManager, ColumnHeader sortColumn) : IComparer
        {
            private readonly ListViewSortManager _SortManager = sortManager;
            private readonly ColumnHeader _SortColumn = sortColumn;

            public int Compare(object A, object B)
            {
                // A null item compares equal to anything rather than throwing.
                if (A == null || B == null) return 0;
                try
                {
                    ListViewItem.ListViewSubItemCollection subItemsA = (A as ListViewItem).SubItems;
                    ListViewItem.ListViewSubItemCollection subItemsB = (B as ListViewItem).SubItems;
                    int index = _SortColumn.Index;
                    // A row with fewer subitems than the column index compares as an empty string.
                    string a = index >= 0 && subItemsA.Count > index ? subItemsA[index].Text : string.Empty;
                    string b = index >= 0 && subItemsB.Count > index ? subItemsB[index].Text : string.Empty;
                    bool error = false;
                    int result = CompareStrings(a, b, ref error);
                    // An error is passed to ItemCompare only when handlers exist. The handler's
                    // ComparisonResult, 0 unless set, replaces the comparer's own result.
                    if (error && _SortManager.ItemCompareHandlers != null)
                    {
                        ItemCompareEventArgs e = new((ListViewItem)A, (ListViewItem)B, _SortColumn, ItemCompareCause.ComparingError);
                        _SortManager.ItemCompareHandlers(_SortManager, e);
                        result = e.ComparisonResult;
                    }
                    return _SortManager.GetFinalResult(result, _SortColumn, A, B);
                }
                catch
                {
                    // Any exception, such as a non-ListViewItem argument, makes the pair compare
                    // equal.
                    return 0;
                }
            }

            /// <summary>
            /// Derived comparers override only this step and report parse failures through error.
            /// </summary>
            protected virtual int CompareStrings(string A, string B, ref bool error) => string.Compare(A, B, false);
        }

        class ListViewSort_TextCaseInsensitive(ListViewSortManager sortManager, ColumnHeader sortColumn) : ListViewSort_TextCaseSensitive(sortManager, sortColumn)
        {
            /// <summary>
            /// Same flow as the base, with the case-insensitive culture comparison.
            /// </summary>
            protected override int CompareStrings(string A, string B, ref bool error) => string.Compare(A, B, true);
        }

        class ListViewSort_DateTime(ListViewSortManager sortManager, ColumnHeader sortColumn) : ListViewSort_TextCaseSensitive(sortManager, sortColumn)
        {
            protected override int CompareStrings(string A, string B, ref bool error)
            {
                try
                {
                    // Both texts are parsed with the current culture; a failure on either side
                    // sets error and returns 0.
                    return DateTime.Parse(A).CompareTo(DateTime.Parse(B));
                }
                catch
                {
                    error = true;
                    return 0;
                }
            }
        }

        class ListViewSort_Number(ListViewSortManager sortManager, ColumnHeader sortColumn) : ListViewSort_TextCaseSensitive(sortManager, sortColumn)
        {
            protected override int CompareStrings(string A, string B, ref bool error)
            {
                double result = 0;
                try
                {
                    // If either parse throws, result stays 0 and only the error flag differs. The
                    // sign of the difference is the result: "10" vs "9" gives 1.0, so 1.
                    result = double.Parse(A) - double.Parse(B);
                }
                catch
                {
                    error = true;
                }
                return result > 0 ? 1 : (result < 0 ? -1 : 0);
            }
        }

        class ListViewSort_IPAddress(ListViewSortManager sortManager, ColumnHeader sortColumn) : ListViewSort_TextCaseSensitive(sortManager, sortColumn)
        {
            protected override int CompareStrings(string A, string B, ref bool error)
            {
                try
                {
                    // Anything other than four dot-separated parts sets error.
                    string[] a = A.Split('.');
                    string[] b = B.Split('.');
                    if (a.Length != 4 || b.Length != 4)
                        throw new ArgumentException();
                    for (int i = 0; i <= 3; ++i)
                    {
                        while (a[i].Length < 3)
                            a[i] = "0" + a[i];
                        while (b[i].Length < 3)
                            b[i] = "0" + b[i];
                    }
                    return string.Join(string.Empty, a).CompareTo(string.Join(string.Empty, b));
                }
                catch
                {
                    error = true;
                    return 0;
                }
            }
        }

        class ListViewSort_IPv6Address(ListViewSortManager sortManager, ColumnHeader sortColumn) : ListViewSort_IPAddress(sortManager, sortColumn)
        {
            protected override int CompareStrings(string A, string B, ref bool error)
            {
                try
                {
                    // IPAddress.Parse accepts IPv4 too, but a 4-byte result fails the length check
                    // and is reported as an error. The bytes are compared in order until the first
                    // difference.
                    byte[] a = IPAddress.Parse(A).GetAddressBytes();
                    byte[] b = IPAddress.Parse(B).GetAddressBytes();
                    if (a.Length != 16 || b.Length != 16)
                        throw new ArgumentException();
                    int result = 0;
                    for (int i = 0; result == 0 && i < 16; ++i)
                        result = a[i].CompareTo(b[i]);
                    return result;
                }
                catch
                {
                    error = true;
                    return 0;
                }
            }
        }

        /// <summary>
        /// Has no built-in rule: each pair is handed to ItemCompare, and with no handlers every
        /// pair compares equal.
        /// </summary>
        class ListViewSort_CustomWay(ListViewSortManager sortManager, ColumnHeader sortColumn) : IComparer
        {
            private readonly ListViewSortManager _SortManager = sortManager;
            private readonly ColumnHeader _SortColumn = sortColumn;

            public int Compare(object A, object B)
            {
                if (_SortManager.ItemCompareHandlers == null) return 0;
                try
                {
                    // After Sort the primary comparer always belongs to the current sort column
                    // and reports SortOrderChanged. SortColumnChanged therefore appears for the
                    // comparers built for other columns during full-row tie-breaking.
                    ItemCompareCause cause = _SortColumn == _SortManager._SortColumn ? ItemCompareCause.SortOrderChanged : ItemCompareCause.SortColumnChanged;
                    ItemCompareEventArgs e = new((ListViewItem)A, (ListViewItem)B, _SortColumn, cause);
                    _SortManager.ItemCompareHandlers(_SortManager, e);
                    return _SortManager.GetFinalResult(e.ComparisonResult, _SortColumn, A, B);
                }
                catch
                {
                    return 0;
                }
            }
        }

        #endregion
    }
    #endregion

    #region ItemCompareEvent

    /// <summary>
    /// Carries one pair of items to ItemCompare handlers. ComparisonResult is the only mutable
    /// part, and comparers read it back after the handlers return.
    /// </summary>
    public class ItemCompareEventArgs(ListViewItem listViewItemA, ListViewItem listViewItemB, ColumnHeader sortColumn, ItemCompareCause itemCompareCause) : EventArgs
    {
        private readonly ListViewItem _ListViewItemA = listViewItemA;
        private readonly ListViewItem _ListViewItemB = listViewItemB;
        private readonly ColumnHeader _SortColumn = sortColumn;
        private readonly ItemCompareCause _ItemCompareCause = itemCompareCause;
        /// <summary>
        /// Starts at 0, so a handler that leaves it unset makes the pair compare equal.
        /// </summary>
        private int _ComparisonResult = 0;

        public ListViewItem ListViewItemA => _ListViewItemA;

        public ListViewItem ListViewItemB => _ListViewItemB;

        public ColumnHeader SortColumn => _SortColumn;

        public ItemCompareCause ItemCompareCause => _ItemCompareCause;

        public int ComparisonResult
        {
            get => _ComparisonResult;
            set => _ComparisonResult = value;
        }
    }
    #endregion

    #region SortingEvent

    /// <summary>
    /// Immutable snapshot of a column and order passed to BeforeSorting and AfterSorting.
    /// </summary>
    public class SortingEventArgs(ColumnHeader sortColumn, SortOrder sortOrder) : EventArgs
    {
        private readonly ColumnHeader _SortColumn = sortColumn;
        private readonly SortOrder _SortOrder = sortOrder;

        public ColumnHeader SortColumn => _SortColumn;

        /// <summary>
        /// Gives -1 when the column is null, as in the AfterSorting arguments of the first sort,
        /// whose previous column was never set.
        /// </summary>
        public int SortIndex => _SortColumn != null ? _SortColumn.Index : -1;

        public SortOrder SortOrder => _SortOrder;
    }
    #endregion
}
