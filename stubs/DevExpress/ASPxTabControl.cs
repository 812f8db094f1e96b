// Stand-in for the DevExpress ASP.NET web controls (DevExpress.Web.ASPxTabControl): a page control whose
// tab pages are child controls holding their content; tabs switch in the browser and the active tab is
// posted back. Written from the pages' calls, not the vendor's code.

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxTabControl
{
    /// <summary>A tab: &lt;dxtc:TabPage runat="server" Name="General" Text="General"&gt;content&lt;/dxtc:TabPage&gt;.</summary>
    public class TabPage : Control
    {
        public string Name { get; set; }

        public string Text { get; set; }
    }

    /// <summary>The tab pages in markup order, hidden ones included.</summary>
    public class TabPageCollection : List<TabPage>
    {
        public TabPage FindByName(string name)
        {
            return Find(delegate(TabPage page) { return page.Name == name; });
        }
    }

    /// <summary>Tabs with content; client: GetActiveTabIndex/SetActiveTabIndex. The active index posts back as the control's key.</summary>
    [ParseChildren(false)]
    public class ASPxPageControl : WebControl, IPostBackDataHandler
    {
        public ASPxPageControl()
            : base(HtmlTextWriterTag.Div)
        {
        }

        public string ClientInstanceName { get; set; }

        public TabPageCollection TabPages
        {
            get
            {
                // The list is rebuilt from the child controls on every get, so, unlike DevExpress,
                // adding to or removing from it leaves the control unchanged; only Controls
                // decides the pages.
                TabPageCollection pages = new TabPageCollection();
                foreach (Control control in Controls)
                {
                    if (control is TabPage)
                    {
                        pages.Add((TabPage)control);
                    }
                }
                return pages;
            }
        }

        public int ActiveTabIndex
        {
            get { return ViewState["ActiveTabIndex"] == null ? 0 : (int)ViewState["ActiveTabIndex"]; }
            set { ViewState["ActiveTabIndex"] = value; }
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            int index;
            if (int.TryParse(postCollection[postDataKey], out index))
            {
                ActiveTabIndex = index;
            }
            // Returning false means no change event follows a postback; this stub has no
            // ActiveTabChanged server event such as DevExpress offers.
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

        protected override void RenderContents(HtmlTextWriter writer)
        {
            TabPageCollection pages = TabPages;
            int active = ActiveTabIndex;
            if (active < 0 || active >= pages.Count || !pages[active].Visible)
            {
                active = pages.FindIndex(delegate(TabPage page) { return page.Visible; });
            }
            string select = HttpUtility.HtmlAttributeEncode("window[" + DXScript.Js(string.IsNullOrEmpty(ClientInstanceName) ? ClientID : ClientInstanceName) + "].SetActiveTabIndex(");
            writer.Write("<input type=\"hidden\" id=\"" + ClientID + "_a\" name=\"" + UniqueID + "\" value=\"" + active + "\" /><div class=\"dxtc-header\">");
            for (int i = 0; i < pages.Count; i++)
            {
                if (pages[i].Visible)
                {
                    writer.Write("<a href=\"#\" id=\"" + ClientID + "_t" + i + "\" class=\"" + (i == active ? "dxtc-act" : "dxtc-tab")
                        + "\" style=\"margin-right:8px\" onclick=\"" + select + i + ");return false;\">" + HttpUtility.HtmlEncode(pages[i].Text ?? pages[i].Name) + "</a>");
                }
            }
            writer.Write("</div>");
            for (int i = 0; i < pages.Count; i++)
            {
                if (pages[i].Visible)
                {
                    writer.Write("<div id=\"" + ClientID + "_p" + i + "\"" + (i == active ? ">" : " style=\"display:none\">"));
                    pages[i].RenderControl(writer);
                    writer.Write("</div>");
                }
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            DXScript.WriteObject(writer, this, "pc", ClientInstanceName, TabPages.Count, null, null, false);
        }
    }
}
