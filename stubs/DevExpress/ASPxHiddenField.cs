// Stand-in for the DevExpress ASP.NET web controls (DevExpress.Web.ASPxHiddenField): a key/value store
// kept in one hidden input as JSON, readable and writable on the server and in the browser, and posted
// back. Written from what the pages call; it is not the vendor's code.

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.Script.Serialization;
using System.Web.UI;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxHiddenField
{
    /// <summary>
    /// Markup: <c>&lt;dxhf:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" /&gt;</c>.
    /// Server and client: Set(key, value), Get(key), Contains(key); the client also Remove(key), Clear().
    /// </summary>
    public class ASPxHiddenField : Control, IPostBackDataHandler
    {
        private Dictionary<string, object> values = new Dictionary<string, object>();

        public string ClientInstanceName { get; set; }

        public void Set(string key, object value)
        {
            values[key] = value;
        }

        public object Get(string key)
        {
            object value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            try
            {
                values = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(postCollection[UniqueID]) ?? values;
            }
            catch (Exception)
            {
                // Not JSON: the values stay as they were.
            }
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            DXScript.Register(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, new JavaScriptSerializer().Serialize(values));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            DXScript.WriteObject(writer, this, "hf", ClientInstanceName, null, null, null, false);
        }
    }
}
