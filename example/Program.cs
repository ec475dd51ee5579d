/*
 * A small Windows Forms host: a Form holding the WebView2 control. When shown, it loads the page
 * stand-in from stubs/ with InjectWapi, fills its account with two users and a group, runs a few
 * WPPHelper jobs, prints each result and closes.
 */
using Microsoft.Web.WebView2.WinForms;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WaCRM;

namespace Example
{
    public class MainForm : Form
    {
        private readonly WebView2 webView21 = new WebView2 { Dock = DockStyle.Fill };

        public MainForm()
        {
            Controls.Add(webView21);
            Shown += MainForm_Shown;
        }

        private async void MainForm_Shown(object sender, EventArgs e)
        {
            string stubs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs");
            Console.WriteLine("InjectWapi: " + await WPPHelper.InjectWapi(webView21, stubs));
            await webView21.ExecuteScriptAsync(@"
Account.me = '100';
Account.users.push({ number: '100', name: 'Me' }, { number: '200', name: 'Ann' }, { number: '300', name: 'Bob' });
Account.groups.push({ id: 'G1@g.us', name: 'Team', participants: ['100@c.us', '200@c.us', '300@c.us'], inviteCode: 'ABC' });");

            Console.WriteLine("isWaInited: " + await WPPHelper.isWaInited(webView21));
            Console.WriteLine("validateNumberInt 200: " + await WPPHelper.validateNumberInt(webView21, "200"));
            Console.WriteLine("validateNumberInt 999: " + await WPPHelper.validateNumberInt(webView21, "999"));
            Console.WriteLine("SendMessageFull 200: " + await WPPHelper.SendMessageFull(webView21, "200", 0, "Hello Ann"));
            Console.WriteLine("  chat 200 now holds: " + await webView21.ExecuteScriptAsync("Account.chat('200').messages.map(function (m) { return m.body; })"));
            var groups = await WPPHelper.getMyGroups(webView21);
            Console.WriteLine("getMyGroups: " + string.Join(", ", groups.Select(g => g.GroupId + " " + g.GroupName)));
            Close();
        }

        [STAThread]
        private static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
