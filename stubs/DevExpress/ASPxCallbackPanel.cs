// Stand-in for the DevExpress ASP.NET web controls (DevExpress.Web.ASPxCallbackPanel): a Panel whose
// client PerformCallback(x) posts back and raises Callback with Parameter x. Written from what the
// pages call; it is not the vendor's code.

using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxCallbackPanel
{
    /// <summary>
    /// Markup: <c>&lt;dxcp:ASPxCallbackPanel ID="panel" runat="server" ClientInstanceName="panel" OnCallback="panel_Callback"&gt;content&lt;/dxcp:ASPxCallbackPanel&gt;</c>.
    /// Client: <c>panel.PerformCallback('x')</c> = <c>__doPostBack(uniqueID, 'CB:x')</c>.
    /// </summary>
    public class ASPxCallbackPanel : Panel, IPostBackEventHandler
    {
        private ClientSideEvents clientSideEvents = new ClientSideEvents();
        private bool wasCallback;

        public event CallbackEventHandlerBase Callback;

        public string ClientInstanceName { get; set; }

        /// <summary>In markup as an attribute: <c>ClientSideEvents-EndCallback="function(s,e){...}"</c>.</summary>
        public ClientSideEvents ClientSideEvents
        {
            get { return clientSideEvents; }
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            string argument = eventArgument ?? string.Empty;
            if (argument.StartsWith(DXScript.CallbackPrefix, StringComparison.Ordinal))
            {
                wasCallback = true;
                if (Callback != null)
                {
                    Callback(this, new CallbackEventArgsBase(argument.Substring(DXScript.CallbackPrefix.Length)));
                }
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
            DXScript.WriteObject(writer, this, "cp", ClientInstanceName, null, null, clientSideEvents, wasCallback);
        }
    }
}
