// Stand-in for the DevExpress ASP.NET web controls (DevExpress.Web.ASPxGridView, DevExpress.Web.Data):
// ASPxGridView hosts a WebForms GridView that renders, pages, sorts and keeps view state; the client
// PerformCallback(x) posts back and raises CustomCallback. Written from the pages' calls, not the vendor's code.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.Data;

namespace DevExpress.Web.Data
{
    /// <summary>RowDeleting: Keys holds KeyFieldName's value; Values the data columns' values in column order.</summary>
    public class ASPxDataDeletingEventArgs : CancelEventArgs
    {
        public ASPxDataDeletingEventArgs()
        {
            Keys = new OrderedDictionary();
            Values = new OrderedDictionary();
        }

        public OrderedDictionary Keys { get; private set; }

        public OrderedDictionary Values { get; private set; }
    }

    public delegate void ASPxDataDeletingEventHandler(object sender, ASPxDataDeletingEventArgs e);
}

namespace DevExpress.Web.ASPxGridView
{
    #region Event arguments

    /// <summary>
    /// This stub has three values, and HtmlRowCreated is raised only for these kinds of row. The
    /// DevExpress enum has more kinds, such as Group, Footer and EmptyDataRow.
    /// </summary>
    public enum GridViewRowType
    {
        Data,
        Header,
        Filter
    }

    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        public ASPxGridViewCustomCallbackEventArgs(string parameters)
        {
            Parameters = parameters;
        }

        public string Parameters { get; private set; }
    }

    public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);

    /// <summary>Properties set here become properties of the client object (e.g. grid.cpHeight).</summary>
    public class ASPxGridViewClientJSPropertiesEventArgs : EventArgs
    {
        public ASPxGridViewClientJSPropertiesEventArgs(Dictionary<string, object> properties)
        {
            Properties = properties;
        }

        public Dictionary<string, object> Properties { get; private set; }
    }

    public delegate void ASPxGridViewClientJSPropertiesEventHandler(object sender, ASPxGridViewClientJSPropertiesEventArgs e);

    public class ASPxGridViewRowEventArgs : EventArgs
    {
        public ASPxGridViewRowEventArgs(int visibleIndex)
        {
            VisibleIndex = visibleIndex;
        }

        /// <summary>The row's index over all pages; -1 for header and filter rows.</summary>
        public int VisibleIndex { get; private set; }
    }

    public class ASPxGridViewTableRowEventArgs : ASPxGridViewRowEventArgs
    {
        private ASPxGridView grid;

        public ASPxGridViewTableRowEventArgs(ASPxGridView grid, int visibleIndex, GridViewRowType rowType, TableRow row)
            : base(visibleIndex)
        {
            this.grid = grid;
            RowType = rowType;
            Row = row;
        }

        public GridViewRowType RowType { get; private set; }

        /// <summary>The rendered row: one cell per column, hidden columns included.</summary>
        public TableRow Row { get; private set; }

        public object GetValue(string fieldName)
        {
            return grid.GetRowValues(VisibleIndex, fieldName);
        }
    }

    public delegate void ASPxGridViewTableRowEventHandler(object sender, ASPxGridViewTableRowEventArgs e);

    /// <summary>Raised for each row's Delete button; Visible = false hides it.</summary>
    public class ASPxGridViewCommandButtonEventArgs : EventArgs
    {
        /// <summary>
        /// In this stub only Delete buttons raise the event, and the arguments carry no button
        /// type. In DevExpress the event also fires for the other command buttons, which ButtonType
        /// tells apart.
        /// </summary>
        public ASPxGridViewCommandButtonEventArgs(int visibleIndex)
        {
            VisibleIndex = visibleIndex;
            Visible = true;
        }

        public int VisibleIndex { get; private set; }

        public bool Visible { get; set; }
    }

    public delegate void ASPxGridViewCommandButtonEventHandler(object sender, ASPxGridViewCommandButtonEventArgs e);

    #endregion

    #region Settings and columns

    /// <summary>Markup: &lt;Settings ShowFilterRow="true" /&gt;.</summary>
    public class GridViewSettings
    {
        private StateBag state;

        internal GridViewSettings(StateBag state)
        {
            this.state = state;
        }

        public bool ShowFilterRow
        {
            get { return state["ShowFilterRow"] != null && (bool)state["ShowFilterRow"]; }
            set { state["ShowFilterRow"] = value; }
        }
    }

    /// <summary>Markup: &lt;SettingsPager PageSize="20" /&gt; (10 rows a page by default).</summary>
    public class GridViewPagerSettings
    {
        private GridView grid;

        internal GridViewPagerSettings(GridView grid)
        {
            this.grid = grid;
        }

        public int PageSize
        {
            get { return grid.PageSize; }
            set { grid.PageSize = value; }
        }
    }

    /// <summary>A data column; columns show in markup order and VisibleIndex="-1" hides one.</summary>
    public class GridViewDataTextColumn : BoundField
    {
        public string FieldName
        {
            get { return DataField; }
            set
            {
                DataField = value;
                SortExpression = value;
                if (HeaderText.Length == 0)
                {
                    HeaderText = value;
                }
            }
        }

        public string Caption
        {
            get { return HeaderText; }
            set { HeaderText = value; }
        }

        public int VisibleIndex
        {
            // This differs from DevExpress, where VisibleIndex sets a column's position. Here it
            // only shows or hides the column. Any value from 0 up shows it in markup order, and
            // the getter gives 0 for every shown column.
            get { return Visible ? 0 : -1; }
            set { Visible = value >= 0; }
        }

        protected override DataControlField CreateField()
        {
            return new GridViewDataTextColumn();
        }
    }

    public class GridViewCommandColumnButton
    {
        public GridViewCommandColumnButton()
        {
            Text = "Delete";
        }

        public bool Visible { get; set; }

        public string Text { get; set; }
    }

    /// <summary>A Delete link per row (&lt;DeleteButton Visible="True" /&gt;), posting DEL:visibleIndex to the grid.</summary>
    public class GridViewCommandColumn : DataControlField
    {
        private GridViewCommandColumnButton deleteButton = new GridViewCommandColumnButton();

        public GridViewCommandColumnButton DeleteButton
        {
            get { return deleteButton; }
        }

        public string Caption
        {
            get { return HeaderText; }
            set { HeaderText = value; }
        }

        public int VisibleIndex
        {
            // As with the data column, this only shows or hides, and it gives 0 for every shown
            // column. It does not set a position as in DevExpress.
            get { return Visible ? 0 : -1; }
            set { Visible = value >= 0; }
        }

        protected override DataControlField CreateField()
        {
            return new GridViewCommandColumn();
        }
    }

    #endregion

    #region ASPxGridView

    /// <summary>
    /// The grid. Client object (ClientInstanceName, else ClientID): PerformCallback(x) posts back CB:x and
    /// raises CustomCallback; DeleteRow(i) raises RowDeleting; JSProperties become its properties.
    /// Header clicks sort and the filter row filters DataTable/DataView sources; DataSourceID works too.
    /// </summary>
    [ParseChildren(true)]
    public class ASPxGridView : WebControl, IPostBackEventHandler, IPostBackDataHandler
    {
        #region Fields

        private GridView grid = new GridView();
        private GridViewSettings settings;
        private GridViewPagerSettings settingsPager;
        private ClientSideEvents clientSideEvents = new ClientSideEvents();
        private Dictionary<string, object> jsProperties = new Dictionary<string, object>();
        private object dataSource;
        private bool dataSourceSet;
        private object boundSource;
        private bool wasCallback;

        public ASPxGridView()
            : base(HtmlTextWriterTag.Div)
        {
            settings = new GridViewSettings(ViewState);
            settingsPager = new GridViewPagerSettings(grid);
            grid.AutoGenerateColumns = false;
            grid.AllowPaging = true;
            grid.AllowSorting = true;
            grid.ShowHeaderWhenEmpty = true;
            grid.EmptyDataText = "No data to display";
            grid.Sorting += new GridViewSortEventHandler(InnerSorting);
            grid.PageIndexChanging += new GridViewPageEventHandler(InnerPageIndexChanging);
            grid.PreRender += new EventHandler(InnerPreRender);
        }

        #endregion

        #region Properties and events

        public string ClientInstanceName { get; set; }

        public string KeyFieldName { get; set; }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                dataSourceSet = true;
            }
        }

        public string DataSourceID
        {
            get { return grid.DataSourceID; }
            set { grid.DataSourceID = value; }
        }

        public DataControlFieldCollection Columns
        {
            get { return grid.Columns; }
        }

        // Markup objects are get-only: the page compiler would assign a new one to a settable property.
        public GridViewSettings Settings
        {
            get { return settings; }
        }

        public GridViewPagerSettings SettingsPager
        {
            get { return settingsPager; }
        }

        public ClientSideEvents ClientSideEvents
        {
            get { return clientSideEvents; }
        }

        /// <summary>Client object properties for this response only (cp..., e.g. cpHeight).</summary>
        public Dictionary<string, object> JSProperties
        {
            get { return jsProperties; }
        }

        /// <summary>A DataView RowFilter expression, applied to DataTable/DataView sources; the rows shown follow the value set last.</summary>
        public string FilterExpression
        {
            get { return (string)ViewState["FilterExpression"] ?? string.Empty; }
            set
            {
                ViewState["FilterExpression"] = value;
                ViewState["FilterValues"] = null;
                if (boundSource != null)
                {
                    DataBind();
                }
            }
        }

        private string SortExpression
        {
            get { return (string)ViewState["SortExpression"] ?? string.Empty; }
            set { ViewState["SortExpression"] = value; }
        }

        private int PageOffset
        {
            get { return grid.AllowPaging ? grid.PageIndex * grid.PageSize : 0; }
        }

        public event ASPxGridViewCustomCallbackEventHandler CustomCallback;
        public event ASPxGridViewClientJSPropertiesEventHandler CustomJSProperties;
        public event ASPxGridViewTableRowEventHandler HtmlRowCreated;
        public event ASPxGridViewCommandButtonEventHandler CommandButtonInitialize;
        public event ASPxDataDeletingEventHandler RowDeleting;

        #endregion

        #region Methods

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            grid.AutoGenerateColumns = grid.Columns.Count == 0;
            grid.DataKeyNames = KeyNames();
            if (string.IsNullOrEmpty(grid.DataSourceID))
            {
                boundSource = Prepare(dataSource);
                DataView view = boundSource as DataView;
                if (view != null && PageOffset >= view.Count)
                {
                    grid.PageIndex = Math.Max(0, (view.Count - 1) / grid.PageSize);
                }
                grid.DataSource = boundSource;
            }
            grid.DataBind();
        }

        public void ClearSort()
        {
            SortExpression = string.Empty;
        }

        public void CancelEdit()
        {
            grid.EditIndex = -1;
        }

        /// <summary>A row's field values (one name: the value; several: object[]), from the row keys or the data bound in this request.</summary>
        public object GetRowValues(int visibleIndex, params string[] fieldNames)
        {
            object[] values = new object[fieldNames.Length];
            for (int i = 0; i < fieldNames.Length; i++)
            {
                // A row is found only on the current page's data keys, or in a DataSource bound
                // during this request. Otherwise the value stays null, for example for a row on
                // another page of a DataSourceID grid. DevExpress gives values for any visible
                // index.
                int rowIndex = visibleIndex - PageOffset;
                IList rows = boundSource as IList;
                if (rowIndex >= 0 && rowIndex < grid.DataKeys.Count && grid.DataKeys[rowIndex].Values.Contains(fieldNames[i]))
                {
                    values[i] = grid.DataKeys[rowIndex].Values[fieldNames[i]];
                }
                else if (rows != null && visibleIndex >= 0 && visibleIndex < rows.Count)
                {
                    values[i] = DataBinder.GetPropertyValue(rows[visibleIndex], fieldNames[i]);
                }
            }
            return fieldNames.Length == 1 ? values[0] : values;
        }

        #endregion

        #region Data

        private string[] KeyNames()
        {
            List<string> names = new List<string>();
            if (!string.IsNullOrEmpty(KeyFieldName))
            {
                // KeyFieldName is kept here as a single field name. DevExpress also accepts
                // several names separated by semicolons, and this stub does not split them.
                names.Add(KeyFieldName);
            }
            foreach (BoundField field in DataColumns())
            {
                if (!names.Contains(field.DataField))
                {
                    names.Add(field.DataField);
                }
            }
            return names.ToArray();
        }

        private List<BoundField> DataColumns()
        {
            List<BoundField> fields = new List<BoundField>();
            foreach (DataControlField field in grid.Columns)
            {
                if (field is BoundField && !string.IsNullOrEmpty(((BoundField)field).DataField))
                {
                    fields.Add((BoundField)field);
                }
            }
            return fields;
        }

        private object Prepare(object source)
        {
            DataView view = source as DataView;
            if (source is DataTable)
            {
                view = ((DataTable)source).DefaultView;
            }
            if (view == null || (FilterExpression.Length == 0 && SortExpression.Length == 0))
            {
                return view ?? source;
            }
            DataView result = new DataView(view.Table, view.RowFilter, view.Sort, view.RowStateFilter);
            try
            {
                if (SortExpression.Length > 0)
                {
                    result.Sort = SortExpression;
                }
                if (FilterExpression.Length > 0)
                {
                    result.RowFilter = view.RowFilter.Length > 0 ? "(" + view.RowFilter + ") AND (" + FilterExpression + ")" : FilterExpression;
                }
            }
            catch (Exception)
            {
                // A filter or sort the data cannot take leaves the rows as given.
            }
            return result;
        }

        /// <summary>For the exporter: the visible data columns' captions, then as text every row of the DataSource bound in this request.</summary>
        internal List<string[]> GetExportTable()
        {
            List<string[]> table = new List<string[]>();
            List<BoundField> fields = DataColumns().FindAll(delegate(BoundField f) { return f.Visible; });
            IEnumerable items = boundSource as IEnumerable;
            table.Add(fields.ConvertAll<string>(delegate(BoundField f) { return f.HeaderText; }).ToArray());
            foreach (object item in items ?? new object[0])
            {
                table.Add(fields.ConvertAll<string>(delegate(BoundField f)
                {
                    object value = DataBinder.GetPropertyValue(item, f.DataField);
                    return value == null || value is DBNull ? string.Empty : string.IsNullOrEmpty(f.DataFormatString)
                        ? Convert.ToString(value, CultureInfo.CurrentCulture) : string.Format(CultureInfo.CurrentCulture, f.DataFormatString, value);
                }).ToArray());
            }
            return table;
        }

        #endregion

        #region Inner grid events

        private void InnerSorting(object sender, GridViewSortEventArgs e)
        {
            wasCallback = true;
            if (string.IsNullOrEmpty(grid.DataSourceID))
            {
                e.Cancel = true;
                string ascending = "[" + e.SortExpression + "] ASC";
                SortExpression = SortExpression == ascending ? "[" + e.SortExpression + "] DESC" : ascending;
                if (dataSourceSet)
                {
                    DataBind();
                }
            }
        }

        private void InnerPageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            wasCallback = true;
            grid.PageIndex = e.NewPageIndex;
            if (string.IsNullOrEmpty(grid.DataSourceID) && dataSourceSet)
            {
                DataBind();
            }
        }

        /// <summary>Once the inner grid is bound: HtmlRowCreated, the Delete links, the filter row, CustomJSProperties.</summary>
        private void InnerPreRender(object sender, EventArgs e)
        {
            if (grid.HeaderRow != null)
            {
                RaiseRowCreated(-1, GridViewRowType.Header, grid.HeaderRow);
            }
            foreach (GridViewRow row in grid.Rows)
            {
                int visibleIndex = PageOffset + row.RowIndex;
                RaiseRowCreated(visibleIndex, GridViewRowType.Data, row);
                foreach (DataControlFieldCell cell in row.Cells)
                {
                    GridViewCommandColumn column = cell.ContainingField as GridViewCommandColumn;
                    if (column != null && column.DeleteButton.Visible)
                    {
                        ASPxGridViewCommandButtonEventArgs args = new ASPxGridViewCommandButtonEventArgs(visibleIndex);
                        if (CommandButtonInitialize != null)
                        {
                            CommandButtonInitialize(this, args);
                        }
                        if (args.Visible)
                        {
                            cell.Controls.Add(new LiteralControl("<a href=\"javascript:__doPostBack('" + UniqueID + "','DEL:" + visibleIndex
                                + "')\">" + HttpUtility.HtmlEncode(column.DeleteButton.Text) + "</a>"));
                        }
                    }
                }
            }
            if (Settings.ShowFilterRow && grid.HeaderRow != null)
            {
                AddFilterRow();
            }
            if (CustomJSProperties != null)
            {
                CustomJSProperties(this, new ASPxGridViewClientJSPropertiesEventArgs(JSProperties));
            }
        }

        private void RaiseRowCreated(int visibleIndex, GridViewRowType rowType, TableRow row)
        {
            if (HtmlRowCreated != null)
            {
                HtmlRowCreated(this, new ASPxGridViewTableRowEventArgs(this, visibleIndex, rowType, row));
            }
        }

        /// <summary>A row of text boxes under the header (a GridViewRow, as the GridView expects); a change posts FR.</summary>
        private void AddFilterRow()
        {
            string[] values = (string[])ViewState["FilterValues"];
            GridViewRow filterRow = new GridViewRow(-1, -1, DataControlRowType.Header, DataControlRowState.Normal);
            foreach (DataControlFieldCell headerCell in grid.HeaderRow.Cells)
            {
                DataControlFieldCell cell = new DataControlFieldCell(headerCell.ContainingField);
                cell.Visible = headerCell.Visible;
                int index = grid.Columns.IndexOf(headerCell.ContainingField);
                if (headerCell.ContainingField is BoundField && ((BoundField)headerCell.ContainingField).DataField.Length > 0)
                {
                    string value = values != null && index < values.Length ? values[index] : null;
                    cell.Controls.Add(new LiteralControl("<input type=\"text\" style=\"width:95%\" name=\"" + UniqueID + "$fr" + index
                        + "\" value=\"" + HttpUtility.HtmlAttributeEncode(value ?? string.Empty) + "\" onchange=\"__doPostBack('" + UniqueID
                        + "','FR')\" onkeydown=\"if(event.keyCode==13){this.onchange();return false;}\" />"));
                }
                filterRow.Cells.Add(cell);
            }
            Table table = (Table)grid.HeaderRow.Parent;
            table.Rows.AddAt(table.Rows.GetRowIndex(grid.HeaderRow) + 1, filterRow);
            RaiseRowCreated(-1, GridViewRowType.Filter, filterRow);
        }

        #endregion

        #region Postback

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            string argument = eventArgument ?? string.Empty;
            int visibleIndex;
            wasCallback = true;
            if (argument.StartsWith(DXScript.CallbackPrefix, StringComparison.Ordinal))
            {
                if (CustomCallback != null)
                {
                    CustomCallback(this, new ASPxGridViewCustomCallbackEventArgs(argument.Substring(DXScript.CallbackPrefix.Length)));
                }
            }
            else if (argument.StartsWith("DEL:", StringComparison.Ordinal)
                && int.TryParse(argument.Substring(4), NumberStyles.Integer, CultureInfo.InvariantCulture, out visibleIndex))
            {
                ASPxDataDeletingEventArgs args = new ASPxDataDeletingEventArgs();
                if (!string.IsNullOrEmpty(KeyFieldName))
                {
                    args.Keys[KeyFieldName] = GetRowValues(visibleIndex, KeyFieldName);
                }
                foreach (BoundField field in DataColumns())
                {
                    args.Values[field.DataField] = GetRowValues(visibleIndex, field.DataField);
                }
                // Here deletion ends with the event. Cancel is not read, and nothing is deleted
                // through a DataSourceID data source. ASPxGridView in DevExpress deletes through
                // such a source unless the handler cancels.
                if (RowDeleting != null)
                {
                    RowDeleting(this, args);
                }
            }
            else if (argument == "FR" && dataSourceSet)
            {
                DataBind();
            }
        }

        /// <summary>Reads the filter row (inputs UniqueID$fr{column}) before Page_Load binds the grid.</summary>
        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string[] values = new string[grid.Columns.Count];
            StringBuilder filter = new StringBuilder();
            bool posted = false;
            for (int i = 0; i < values.Length && Settings.ShowFilterRow; i++)
            {
                string value = postCollection[UniqueID + "$fr" + i];
                BoundField field = grid.Columns[i] as BoundField;
                if (value != null && field != null)
                {
                    posted = true;
                    values[i] = value.Trim();
                    if (values[i].Length > 0)
                    {
                        filter.Append(filter.Length > 0 ? " AND " : "").Append("Convert([" + field.DataField + "], 'System.String') LIKE '%");
                        foreach (char c in values[i])
                        {
                            filter.Append(c == '[' || c == ']' || c == '*' || c == '%' ? "[" + c + "]" : c == '\'' ? "''" : c.ToString());
                        }
                        filter.Append("%'");
                    }
                }
            }
            if (posted && filter.ToString() != FilterExpression)
            {
                ViewState["FilterExpression"] = filter.ToString();
                ViewState["FilterValues"] = values;
                grid.PageIndex = 0;
            }
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
        }

        #endregion

        #region Life cycle and rendering

        protected override void OnInit(EventArgs e)
        {
            grid.ID = (ID ?? "grid") + "_DXMainTable";
            grid.DataKeyNames = KeyNames();
            Controls.Add(grid);
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            DXScript.Register(this);
            // LoadPostData runs on the next postback without a field named after the grid, which would hide
            // the grid's client object from inline handlers.
            Page.RegisterRequiresPostBack(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            DXScript.WriteObject(writer, this, "g", ClientInstanceName, null, JSProperties, ClientSideEvents, wasCallback);
        }

        #endregion
    }

    #endregion
}
