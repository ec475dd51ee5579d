/*
 * Stand-in for the WebView2 control of the Microsoft.Web.WebView2 package, whose Edge runtime runs
 * only on Windows. It holds only the members that WPPHelper and its host use. Each control is one
 * blank page: its script runs for real in the Jint JavaScript engine, whose global object is the
 * page's window, and results come back as WebView2 hands them back, as JSON text, or "null" when
 * the value is undefined or the script throws. chrome.webview.postMessage raises
 * WebMessageReceived once the posting script has returned.
 */
using Jint;
using Jint.Native;
using Jint.Native.Json;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        public WebView2()
        {
            CoreWebView2 = new CoreWebView2(json => WebMessageReceived?.Invoke(this, new CoreWebView2WebMessageReceivedEventArgs(json)));
        }

        public CoreWebView2 CoreWebView2 { get; }

        public event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;

        public Task<string> ExecuteScriptAsync(string script)
        {
            return CoreWebView2.ExecuteScriptAsync(script);
        }
    }
}

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2
    {
        // What a blank page holds before any page code: the window, its document and body, the
        // console, and the host channel.
        private const string BlankPage = @"
var window = this;
var console = { log: function () { } };
var chrome = { webview: { postMessage: function (x) { __post(JSON.stringify(x)); } } };
var document = {
    body: {
        children: [],
        appendChild: function (el) { this.children.push(el); return el; },
        contains: function (el) { return this.children.indexOf(el) >= 0; }
    },
    getElementById: function (id) { return this.body.children.find(function (el) { return el.id === id; }) || null; }
};";

        private readonly Engine engine = new Engine();
        private readonly List<string> posted = new List<string>();
        private readonly Action<string> raiseWebMessage;

        internal CoreWebView2(Action<string> raiseWebMessage)
        {
            this.raiseWebMessage = raiseWebMessage;
            engine.SetValue("__post", new Action<string>(posted.Add));
            engine.Execute(BlankPage);
        }

        public Task<string> ExecuteScriptAsync(string script)
        {
            string result;
            string[] messages;
            lock (engine)
            {
                try
                {
                    JsValue json = new JsonSerializer(engine).Serialize(engine.Evaluate(script));
                    result = json.IsString() ? json.AsString() : "null";
                }
                catch (Exception)
                {
                    result = "null";
                }
                messages = posted.ToArray();
                posted.Clear();
            }
            foreach (string message in messages)
            {
                raiseWebMessage(message);
            }
            return Task.FromResult(result);
        }
    }

    public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
    {
        public CoreWebView2WebMessageReceivedEventArgs(string webMessageAsJson)
        {
            WebMessageAsJson = webMessageAsJson;
        }

        public string WebMessageAsJson { get; }
    }
}
