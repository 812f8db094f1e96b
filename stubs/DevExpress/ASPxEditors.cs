// Stand-in for the DevExpress ASP.NET web controls (DevExpress.Web.ASPxEditors): the editors the pages
// use, each the WebForms control that does the same work plus a small client object. Written from the
// pages' calls, not the vendor's code.

using System;
using System.Collections;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxEditors
{
    #region ASPxTextBox, ASPxMemo, ASPxButton

    /// <summary>A text box; client: GetText/SetText/GetValue/SetValue/SetEnabled.</summary>
    public class ASPxTextBox : TextBox
    {
        public string ClientInstanceName { get; set; }

        protected virtual string ClientKind
        {
            get { return "tb"; }
        }

        protected virtual object ClientArgument
        {
            get { return null; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            DXScript.Register(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            DXScript.WriteObject(writer, this, ClientKind, ClientInstanceName, ClientArgument, null, null, false);
        }
    }

    public class ASPxMemo : ASPxTextBox
    {
        public ASPxMemo()
        {
            TextMode = TextBoxMode.MultiLine;
        }
    }

    /// <summary>A submit button (Click, Enabled, Style as the WebForms Button).</summary>
    public class ASPxButton : Button
    {
    }

    #endregion

    #region ASPxDateEdit

    /// <summary>
    /// A date box showing the date in EditFormatString (the culture's short date by default). Value is a boxed
    /// DateTime or null; Date is DateTime.MinValue when empty. Client: GetValue/GetDate give a Date, SetValue/SetDate take one.
    /// </summary>
    public class ASPxDateEdit : ASPxTextBox
    {
        protected override string ClientKind
        {
            get { return "de"; }
        }

        protected override object ClientArgument
        {
            get { return EditFormatString; }
        }

        public string EditFormatString
        {
            get { return (string)ViewState["EditFormatString"] ?? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern; }
            set
            {
                object current = Value;
                ViewState["EditFormatString"] = value;
                Value = current;
            }
        }

        public object Value
        {
            get
            {
                // The value set on the server keeps its time of day while the text still shows it.
                object stored = ViewState["Value"];
                DateTime date;
                if (stored != null && ((DateTime)stored).ToString(EditFormatString, CultureInfo.InvariantCulture) == Text)
                {
                    return stored;
                }
                if (DateTime.TryParseExact(Text.Trim(), EditFormatString, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                    || DateTime.TryParseExact(Text.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                    || DateTime.TryParse(Text, out date) || DateTime.TryParse(Text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    return date;
                }
                return null;
            }
            set
            {
                bool empty = value == null || value is DBNull || value.ToString().Trim().Length == 0;
                ViewState["Value"] = empty ? null : (object)Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                Text = empty ? string.Empty : ((DateTime)ViewState["Value"]).ToString(EditFormatString, CultureInfo.InvariantCulture);
            }
        }

        public DateTime Date
        {
            get { return Value == null ? DateTime.MinValue : (DateTime)Value; }
            set { Value = value; }
        }
    }

    #endregion

    #region ASPxComboBox, ASPxRadioButtonList

    /// <summary>
    /// A drop-down list of WebForms ListItems (&lt;asp:ListItem Value=".." Text=".." /&gt;). Value selects by value and
    /// Text by text; one set before the items are bound is applied when they are. ClientEnabled=false shows the list
    /// disabled but still posts its value. Client: GetValue/SetValue/GetText/SetText/Get/SetSelectedIndex/SetEnabled.
    /// </summary>
    public class ASPxComboBox : DropDownList
    {
        private string pendingValue;
        private string pendingText;

        public string ClientInstanceName { get; set; }

        public bool ClientEnabled
        {
            get { return ViewState["ClientEnabled"] == null || (bool)ViewState["ClientEnabled"]; }
            set { ViewState["ClientEnabled"] = value; }
        }

        public string ValueField
        {
            get { return DataValueField; }
            set { DataValueField = value; }
        }

        public string TextField
        {
            get { return DataTextField; }
            set { DataTextField = value; }
        }

        public object Value
        {
            get { return SelectedItem == null ? null : SelectedItem.Value; }
            set
            {
                ClearSelection();
                pendingText = null;
                pendingValue = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
                ApplyPending();
            }
        }

        public override string Text
        {
            get { return SelectedItem == null ? string.Empty : SelectedItem.Text; }
            set
            {
                pendingValue = null;
                pendingText = value;
                ApplyPending();
            }
        }

        private void ApplyPending()
        {
            ListItem found = pendingValue != null ? Items.FindByValue(pendingValue) : pendingText != null ? Items.FindByText(pendingText) : null;
            if (found != null)
            {
                ClearSelection();
                SelectedIndex = Items.IndexOf(found);
                pendingValue = null;
                pendingText = null;
            }
        }

        protected override void PerformDataBinding(IEnumerable dataSource)
        {
            base.PerformDataBinding(dataSource);
            ApplyPending();
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!ClientEnabled && IsEnabled)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            DXScript.Register(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            if (!ClientEnabled && IsEnabled && SelectedItem != null)
            {
                // A disabled select posts nothing: this posts its value.
                writer.Write("<input type=\"hidden\" id=\"" + ClientID + "_v\" name=\"" + UniqueID + "\" value=\""
                    + System.Web.HttpUtility.HtmlAttributeEncode(SelectedItem.Value) + "\" />");
            }
            DXScript.WriteObject(writer, this, "cb", ClientInstanceName, null, null, null, false);
        }
    }

    /// <summary>A radio button list whose Value is the selected item's value (null if none).</summary>
    public class ASPxRadioButtonList : RadioButtonList
    {
        public object Value
        {
            get { return SelectedItem == null ? null : SelectedItem.Value; }
            set
            {
                ClearSelection();
                ListItem item = value == null ? null : Items.FindByValue(value.ToString());
                if (item != null)
                {
                    item.Selected = true;
                }
            }
        }
    }

    #endregion
}
