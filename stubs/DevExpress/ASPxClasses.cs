// Stand-in for the DevExpress ASP.NET web controls (DevExpress.Web.ASPxClasses): the callback event
// arguments, the client-side event hooks and the one small client script that every stand-in control
// shares. Written from what the pages call; it is not the vendor's code.

using System;
using System.Collections;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace DevExpress.Web.ASPxClasses
{
    #region Callback event

    /// <summary>Arguments of a client <c>PerformCallback(parameter)</c> raised on the server.</summary>
    public class CallbackEventArgsBase : EventArgs
    {
        public CallbackEventArgsBase(string parameter)
        {
            Parameter = parameter;
        }

        public string Parameter { get; private set; }
    }

    public delegate void CallbackEventHandlerBase(object sender, CallbackEventArgsBase e);

    #endregion

    #region Client-side events

    /// <summary>
    /// Client handlers given in markup, e.g. <c>ClientSideEvents-EndCallback="function(s,e){...}"</c>.
    /// A callback is a full postback here, so EndCallback runs once the page has loaded again after it.
    /// </summary>
    public class ClientSideEvents
    {
        /// <summary>
        /// This stub holds only EndCallback. The client-event classes of the DevExpress controls
        /// take more handlers, such as BeginCallback.
        /// </summary>
        public string EndCallback { get; set; }
    }

    #endregion

    #region Client script

    /// <summary>
    /// Each control writes DXS.c([kind, name, id, uniqueID, properties, arg], endCallback, wasCallback) after its HTML,
    /// making window[name]; its PerformCallback(x) does __doPostBack(uniqueID, 'CB:' + x).
    /// </summary>
    internal static class DXScript
    {
        /// <summary>
        /// The client sends this prefix through __doPostBack, so while a stub callback is handled
        /// the page has IsPostBack true and IsCallback false. A DevExpress callback is an
        /// out-of-band request that sets IsCallback.
        /// </summary>
        public const string CallbackPrefix = "CB:";

        private const string Script = @"var DXS={
mn:['Jan','Feb','Mar','Apr','May','Jun','Jul','Aug','Sep','Oct','Nov','Dec'],
tk:/yyyy|yy|MMM|MM|M|dd|d|HH|H|mm|ss/g,
c:function(q,f,cb){var k=q[0],n=q[1],id=q[2],u=q[3],o=q[4],a=q[5],e=function(){return document.getElementById(id);};o.name=n;o.uniqueID=u;
o.GetMainElement=e;
o.GetVisible=function(){return e().style.display!='none';};o.SetVisible=function(v){e().style.display=v?'':'none';};
o.GetEnabled=function(){return !e().disabled;};o.SetEnabled=function(v){e().disabled=!v;};
o.GetText=function(){return e().value;};o.SetText=function(v){e().value=v==null?'':v;};
o.GetValue=function(){var v=e().value;return v===''?null:v;};o.SetValue=o.SetText;
o.PerformCallback=function(x){__doPostBack(u,'CB:'+(x==null?'':x));};
if(DXS[k])DXS[k](o,e,a);window[n]=o;if(f&&cb)window.addEventListener('load',function(){f(o,{});});return o;},
cb:function(o,e){var s=function(){var h=document.getElementById(e().id+'_v');if(h)h.value=e().value;};
o.GetSelectedIndex=function(){return e().selectedIndex;};o.SetSelectedIndex=function(i){e().selectedIndex=i;s();};
o.GetValue=function(){var x=e();return x.selectedIndex<0?null:x.options[x.selectedIndex].value;};
o.GetText=function(){var x=e();return x.selectedIndex<0?'':x.options[x.selectedIndex].text;};
o.SetValue=function(v){var x=e();x.selectedIndex=-1;for(var i=0;i<x.options.length;i++)if(x.options[i].value==v){x.selectedIndex=i;break;}s();};
o.SetText=function(t){var x=e();for(var i=0;i<x.options.length;i++)if(x.options[i].text==t){x.selectedIndex=i;break;}s();};
o.SetEnabled=function(v){e().disabled=!v;var h=document.getElementById(e().id+'_v');if(h&&v)h.parentNode.removeChild(h);};},
de:function(o,e,f){o.GetDate=o.GetValue=function(){return DXS.pd(e().value,f);};o.SetDate=o.SetValue=function(d){e().value=d?DXS.fd(d,f):'';};},
g:function(o){o.DeleteRow=function(i){__doPostBack(o.uniqueID,'DEL:'+i);};},
pc:function(o,e,a){var h=function(){return document.getElementById(e().id+'_a');};
o.GetActiveTabIndex=function(){return +h().value;};
o.SetActiveTabIndex=function(i){h().value=i;for(var j=0;j<a;j++){var p=document.getElementById(e().id+'_p'+j),t=document.getElementById(e().id+'_t'+j);if(p){p.style.display=j==i?'':'none';t.className=j==i?'dxtc-act':'dxtc-tab';}}};},
hf:function(o,e){var d=JSON.parse(e().value||'{}'),w=function(){e().value=JSON.stringify(d);};
o.Set=function(k,v){d[k]=v;w();};o.Get=function(k){return d.hasOwnProperty(k)?d[k]:null;};
o.Contains=function(k){return d.hasOwnProperty(k);};o.Remove=function(k){delete d[k];w();};o.Clear=function(){d={};w();};},
fd:function(d,f){var z=function(n){return (n<10?'0':'')+n;};return f.replace(DXS.tk,function(t){switch(t){
case 'yyyy':return d.getFullYear();case 'yy':return z(d.getFullYear()%100);case 'MMM':return DXS.mn[d.getMonth()];
case 'MM':return z(d.getMonth()+1);case 'M':return d.getMonth()+1;case 'dd':return z(d.getDate());case 'd':return d.getDate();
case 'HH':return z(d.getHours());case 'H':return d.getHours();case 'mm':return z(d.getMinutes());default:return z(d.getSeconds());}});},
pd:function(s,f){var k=[],r=f.replace(/[.*+?^${}()|[\]\\\/-]/g,'\\$&').replace(DXS.tk,function(t){k.push(t);return t=='MMM'?'([A-Za-z]{3})':'(\\d+)';}),
m=new RegExp('^'+r+'$').exec((s||'').replace(/^\s+|\s+$/g,''));if(!m)return null;var v=[1900,0,1,0,0,0];
for(var i=0;i<k.length;i++){var t=k[i],x=m[i+1],n=+x,c=t.charAt(0);if(t=='yyyy')v[0]=n;else if(t=='yy')v[0]=2000+n;
else if(t=='MMM')v[1]=DXS.mn.indexOf(x.charAt(0).toUpperCase()+x.substr(1).toLowerCase());else if(c=='M')v[1]=n-1;
else if(c=='d')v[2]=n;else if(c=='H')v[3]=n;else if(t=='mm')v[4]=n;else v[5]=n;}return new Date(v[0],v[1],v[2],v[3],v[4],v[5]);}};";

        #region Registration

        /// <summary>Registers the shared script once and makes the page emit <c>__doPostBack</c>. Call in OnPreRender.</summary>
        public static void Register(Control control)
        {
            Page page = control.Page;
            if (page == null)
            {
                return;
            }
            if (ScriptManager.GetCurrent(page) != null)
            {
                ScriptManager.RegisterClientScriptBlock(control, typeof(DXScript), "DXS", Script, true);
            }
            else
            {
                page.ClientScript.RegisterClientScriptBlock(typeof(DXScript), "DXS", Script, true);
            }
            page.ClientScript.GetPostBackEventReference(control, string.Empty);
        }

        /// <summary>Writes the client object right after the control's HTML (on an async postback, through the ScriptManager).</summary>
        public static void WriteObject(HtmlTextWriter writer, Control control, string kind, string clientInstanceName,
            object arg, IDictionary properties, ClientSideEvents events, bool wasCallback)
        {
            string name = string.IsNullOrEmpty(clientInstanceName) ? control.ClientID : clientInstanceName;
            string script = "DXS.c(" + Js(new object[] { kind, name, control.ClientID, control.UniqueID, properties ?? new Hashtable(), arg })
                + "," + (events == null || string.IsNullOrEmpty(events.EndCallback) ? "null" : "(" + events.EndCallback + ")")
                + "," + (wasCallback ? "1" : "0") + ");";
            ScriptManager sm = ScriptManager.GetCurrent(control.Page);
            if (sm != null && sm.IsInAsyncPostBack)
            {
                ScriptManager.RegisterStartupScript(control, typeof(DXScript), "DXS_" + control.ClientID, script, true);
            }
            else
            {
                writer.Write("<script type=\"text/javascript\">" + script + "</script>");
            }
        }

        /// <summary>A JavaScript literal (JSON, with &lt; escaped).</summary>
        public static string Js(object value)
        {
            return new JavaScriptSerializer().Serialize(value);
        }

        #endregion
    }

    #endregion
}
