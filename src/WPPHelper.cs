/*
 * Drives the messaging page in a WebView2 control by building JavaScript calls to the page's WAPI
 * and WPP objects and running them with ExecuteScriptAsync. Most query methods share one
 * handshake: reset a window-global array, ask a WAPI function to push its results into it, poll
 * the array's length until something arrives or a retry cap is hit, then read the array back as
 * JSON and deserialize it with Newtonsoft.Json. Send and group-management methods run a single
 * script and report true without reading any result. The event hooks forward page events to the
 * host through chrome.webview.postMessage. Bare phone numbers get the @c.us suffix unless they
 * already end in @lid or are group ids (@g.us). InjectWapi runs a script file from disk into the
 * page, and isWPPinjected reports whether WPP is defined.
 */
using Microsoft.Web.WebView2.WinForms;
using Models;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using WASender.enums;
using WASender.Models;

namespace WaCRM
{
    /// <summary>
    /// Holds three static fields (isProductActivated, isReadynesschecked, GroupJoinFaildReson), and
    /// every method takes the WebView2 to act on. The window globals live per page, so two
    /// concurrent calls on one control that use the same global can overwrite each other's results.
    /// </summary>
    public class WPPHelper
    {
        #region ProductActivation



        public static void CheckExecutingAssembly()
        {
        }
        #endregion

        public static bool isProductActivated = true;

        #region Validation
        /// <summary>
        /// Asks WAPI.validateNumberInt to push a result for one number into
        /// window.IsNumberExistModel and turns it into a code. It returns 1 when the first entry
        /// reads back as true, 0 for any other value, and 3 when reading it throws. A timeout also
        /// yields 1: the length is read once after 500 ms and then up to eleven more times one
        /// second apart, so after about 11.5 s with nothing pushed it returns 1 without reading an
        /// entry.
        /// </summary>
        public static async Task<int> validateNumberInt(WebView2 webView21, string number)
        {
            CheckExecutingAssembly();

            int retryCount = 0;
            // Clearing the global first keeps an entry left by an earlier check from being taken
            // as this number's answer.
            string exJS = "window.IsNumberExistModel=[];";

            await webView21.ExecuteScriptAsync(exJS);
            exJS = "window.WAPI.validateNumberInt(" + JsString(number) + ",window.IsNumberExistModel)";
            await webView21.ExecuteScriptAsync(exJS);
            exJS = "window.IsNumberExistModel.length";
            string totalDone = "0";
            await Task.Delay(500);
            totalDone = await webView21.ExecuteScriptAsync(exJS);
            // ExecuteScriptAsync hands back the script's value as JSON text, so the length arrives
            // as a string such as "0" and is converted before comparing.
            while (Convert.ToInt32(totalDone) == 0)
            {
                // Forcing totalDone to "1" ends the loop after the twelfth zero reading.
                // retryCount stays at 11, which the check below reads as the timeout case.
                if (retryCount > 10)
                {
                    totalDone = "1";
                }
                else
                {
                    await Task.Delay(1000);
                    retryCount++;
                    totalDone = await webView21.ExecuteScriptAsync(exJS);
                }
            }
            if (retryCount > 10)
            {
                return 1;
            }
            else
            {
                string result = "";
                try
                {
                    exJS = "window.IsNumberExistModel[0]";
                    // Repeats only while the read returns an empty string; any other text,
                    // including a JSON value other than true, ends the loop.
                    while (result == "")
                    {
                        result = await webView21.ExecuteScriptAsync(exJS);
                    }

                }
                catch (Exception)
                {
                    return 3;
                }

                // The entry is compared as raw JSON text, so only a JavaScript boolean true
                // counts. A string "true" would arrive quoted and map to 0.
                if (result == "true")
                    return 1;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Treats the page as ready when an element with id side is inside the document body.
        /// bool.Parse reads the JSON true or false that comes back, and any failure reports not
        /// ready.
        /// </summary>
        public static async Task<bool> isWaInited(WebView2 webView21)
        {
            CheckExecutingAssembly();

            try
            {
                string containsSide = await webView21.ExecuteScriptAsync("document.body.contains(document.getElementById('side'))");
                return bool.Parse(containsSide);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        #endregion

        #region Signeture
        /// <summary>
        /// Clears the signature by passing an empty template literal to WAPI.setSigniture; true
        /// only means the script call did not throw.
        /// </summary>
        public static async Task<bool> disableMessageSigneture(WebView2 webView21)
        {
            CheckExecutingAssembly();

            try
            {
                await webView21.ExecuteScriptAsync("WAPI.setSigniture(``)");
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Hands the signature text to the page, waits 500 ms, then issues the enable call. True
        /// only means neither script call threw.
        /// </summary>
        public static async Task<bool> enableMessageSigneture(WebView2 webView21, string signetureMessage)
        {
            CheckExecutingAssembly();

            try
            {
                await webView21.ExecuteScriptAsync("WAPI.setSigniture(" + JsString(signetureMessage) + ")");
                await Task.Delay(500);
                await webView21.ExecuteScriptAsync("window.WAPI.enableMessageSigneture()");
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        #endregion

        #region getActiveChatNumber
        public static async Task<string> getActiveChatNumber(WebView2 webView21)
        {
            CheckExecutingAssembly();

            try
            {
                string chat = await webView21.ExecuteScriptAsync(@"WPP.chat.getActiveChat().__x_id._serialized");

                if (chat.Contains("@g.us"))
                    return "";

                chat = chat.Replace("\"", "");
                return chat.Replace("@c.us", "");
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        #endregion

        #region Validation
        /// <summary>
        /// Collects group details through window.__groups. It waits 500 ms, polls the length up to
        /// eleven times half a second apart, and re-issues the WAPI request once on the fifth poll.
        /// Lists longer than 100 are read back in slices of 100 and appended; shorter or
        /// still-empty lists are read in one go.
        /// </summary>
        public static async Task<List<GroupsDetailsModel>> getAllGroupsDetails(WebView2 webView21)
        {
            CheckExecutingAssembly();

            List<GroupsDetailsModel> modelList = new List<GroupsDetailsModel>();

            string qry = "window.__groups = [];";
            await webView21.ExecuteScriptAsync(qry);
            await Task.Delay(500);
            string value = "";

            qry = "window.WAPI.getAllGroupsDetails(window.__groups)";
            // A failure of the first request is ignored; the polling below and the repeat request
            // on the fifth poll cover that case.
            try
            {
                await webView21.ExecuteScriptAsync(qry);
            }
            catch (Exception ex)
            {

            }
            qry = "window.__groups.length";
            string totalDone = "0";
            int MaxCount = 0;
            // Thread.Sleep pauses the calling thread itself for 500 ms instead of yielding the way
            // Task.Delay does.
            System.Threading.Thread.Sleep(500);
            while (MaxCount <= 10 && Convert.ToInt32(totalDone) == 0)
            {
                qry = "window.__groups.length";
                totalDone = await webView21.ExecuteScriptAsync(qry);
                await Task.Delay(500);
                MaxCount++;
                if (MaxCount == 5)
                {
                    qry = "window.WAPI.getAllGroupsDetails(window.__groups )";
                    try
                    {
                        await webView21.ExecuteScriptAsync(qry);
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }

            if (Convert.ToInt32(totalDone) > 100)
            {
                int sliceSize = 100;
                int offset = 0;

                // Worked example: with 250 groups the slices are 0–100, 100–200 and 200–300. slice
                // stops at the array end, so the last slice holds 50.
                while (offset < Convert.ToInt32(totalDone))
                {
                    qry = "window.__groups.slice(" + offset + "," + (offset + sliceSize) + ")";
                    offset = offset + sliceSize;
                    value = await webView21.ExecuteScriptAsync(qry);
                    if (value != "")
                    {
                        var slice = JsonConvert.DeserializeObject<List<GroupsDetailsModel>>(value);
                        modelList.AddRange(slice);
                    }
                }
            }
            else
            {
                qry = "window.__groups";
                value = await webView21.ExecuteScriptAsync(qry);

                if (value != "")
                {
                    // Replaces the list outright; an empty array gives an empty list.
                    modelList = JsonConvert.DeserializeObject<List<GroupsDetailsModel>>(value);
                }
            }
            return modelList;
        }

        /// <summary>
        /// Uses the same poll-and-slice handshake as getAllGroupsDetails, but with
        /// WAPI.getAllGroupsCustom and WAPI_GroupModel. The outer try swallows any failure and
        /// returns whatever was gathered, which can be a partial or empty list.
        /// </summary>
        public static async Task<List<WAPI_GroupModel>> getMyGroups(WebView2 webView21)
        {
            CheckExecutingAssembly();

            List<WAPI_GroupModel> modelList = new List<WAPI_GroupModel>();

            try
            {
                string qry = "window.__groups = [];";
                await webView21.ExecuteScriptAsync(qry);
                await Task.Delay(500);
                string value = "";

                // This request and getAllGroupsDetails both reset and fill the same
                // window.__groups global, so the two must not run at the same time on one control.
                qry = "window.WAPI.getAllGroupsCustom(window.__groups )";
                try
                {
                    await webView21.ExecuteScriptAsync(qry);
                }
                catch (Exception ex)
                {

                }
                qry = "window.__groups.length";
                string totalDone = "0";
                int MaxCount = 0;
                System.Threading.Thread.Sleep(500);
                while (MaxCount <= 10 && Convert.ToInt32(totalDone) == 0)
                {
                    qry = "window.__groups.length";
                    totalDone = await webView21.ExecuteScriptAsync(qry);
                    await Task.Delay(500);
                    MaxCount++;
                    if (MaxCount == 5)
                    {
                        qry = "window.WAPI.getAllGroupsCustom(window.__groups )";
                        try
                        {
                            await webView21.ExecuteScriptAsync(qry);
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }

                if (Convert.ToInt32(totalDone) > 100)
                {
                    int sliceSize = 100;
                    int offset = 0;

                    while (offset < Convert.ToInt32(totalDone))
                    {
                        qry = "window.__groups.slice(" + offset + "," + (offset + sliceSize) + ")";
                        offset = offset + sliceSize;
                        value = await webView21.ExecuteScriptAsync(qry);
                        if (value != "")
                        {
                            var slice = JsonConvert.DeserializeObject<List<WAPI_GroupModel>>(value);
                            modelList.AddRange(slice);
                        }
                    }
                }
                else
                {
                    qry = "window.__groups";
                    value = await webView21.ExecuteScriptAsync(qry);

                    if (value != "")
                    {
                        modelList = JsonConvert.DeserializeObject<List<WAPI_GroupModel>>(value);
                    }
                }
            }
            catch (Exception)
            {
            }


            return modelList;
        }
        #endregion
        #region OnMessage
        /// <summary>
        /// Registers a WPP chat.new_message handler that forwards each message not sent by this
        /// account to the host as a WebView2 web message. Invoke runs the script call on the
        /// control's UI thread. Invoke does not await the async lambda, so registration may still
        /// be pending when this method returns.
        /// </summary>
        public static void onNewMessage(WebView2 webView21)
        {
            string exJS = @"WPP.on('chat.new_message', (msg) => { if(msg.__x_id.fromMe==false) {console.log('poll selected');chrome.webview.postMessage(msg)};});";
            webView21.Invoke(new MethodInvoker(async () => await webView21.ExecuteScriptAsync(exJS)));
        }
        #endregion

        #region Get Spam Persentage of group
        /// <summary>
        /// Fetches spam figures for one group through window._SpamPersentageModel and returns the
        /// first entry. The length is polled every 500 ms with no cap, so the call finishes only
        /// once the script pushes something. A read or parse failure leaves the initial empty list,
        /// and members[0] then throws.
        /// </summary>
        public static async Task<SpamPersentageModel> calculateSpam(string GroupId, WebView2 webView21)
        {
            CheckExecutingAssembly();

            List<SpamPersentageModel> members = new List<SpamPersentageModel>();
            string exJS = "window._SpamPersentageModel = [];";
            await webView21.ExecuteScriptAsync(exJS);
            exJS = "window.WAPI.GetSpamPersentage(" + JsString(GroupId) + ",window._SpamPersentageModel)";
            await webView21.ExecuteScriptAsync(exJS);
            exJS = "window._SpamPersentageModel.length";
            string totalDone = "0";
            await Task.Delay(500);

            int attempts = 0;
            while (Convert.ToInt32(totalDone) == 0)
            {
                totalDone = await webView21.ExecuteScriptAsync(exJS);
                if (Convert.ToInt32(totalDone) == 0)
                {
                    await Task.Delay(500);
                    attempts++;
                }
            }
            string resultString = "";
            try
            {
                // Reads through CoreWebView2 directly, which is null until the control has
                // initialized. Any exception here is swallowed and leaves resultString empty.
                resultString = await webView21.CoreWebView2.ExecuteScriptAsync("window._SpamPersentageModel");
            }
            catch (Exception)
            {
            }
            if (resultString != "")
            {
                try
                {
                    members = JsonConvert.DeserializeObject<List<SpamPersentageModel>>(resultString);
                }
                catch (Exception)
                {
                }

            }


            return members[0];
        }
        #endregion

        #region Validation
        /// <summary>
        /// Waits for WAPI.isListReady to push into window._isready, re-issuing the request after
        /// every empty poll. Once something arrives it sets isReadynesschecked, so later calls
        /// return "done" immediately. The result is always "done", and with no retry cap the first
        /// call blocks until the page reports ready.
        /// </summary>
        public static async Task<string> isListReady(WebView2 webView21)
        {
            CheckExecutingAssembly();

            if (!isReadynesschecked)
            {
                string qry = "window._isready=[]";
                try
                {

                    await webView21.ExecuteScriptAsync(qry);
                    await Task.Delay(500);
                }
                catch (Exception ex)
                {

                }

                // The bare name _isready resolves to window._isready because top-level globals in
                // page script live on window.
                qry = "window.WAPI.isListReady(_isready);";
                await webView21.ExecuteScriptAsync(qry);
                await Task.Delay(500);

                string totalDone = "0";
                qry = "window._isready.length";
                while (Convert.ToInt32(totalDone) == 0)
                {
                    totalDone = await webView21.ExecuteScriptAsync(qry);
                    await Task.Delay(500);
                    qry = "window.WAPI.isListReady(_isready);";
                    await webView21.ExecuteScriptAsync(qry);
                    qry = "window._isready.length";
                }


                isReadynesschecked = true;
            }
            return "done";
        }
        /// <summary>
        /// Shared by every caller and every WebView2 instance. Setting it back to false makes the
        /// next isListReady call wait again.
        /// </summary>
        public static bool isReadynesschecked = false;
        #endregion
        #region OnChatOpen
        /// <summary>
        /// Posts {'type':'chatopen'} to the host on every WPP chat.active_chat event. The message
        /// carries no chat id; getActiveChatNumber reads the active chat.
        /// </summary>
        public static void onChatOpen(WebView2 webView21)
        {
            CheckExecutingAssembly();

            string exJS = @"WPP.on('chat.active_chat', (msg) => {console.log('poll selected');chrome.webview.postMessage({'type':'chatopen'});});";
            webView21.Invoke(new MethodInvoker(async () => await webView21.ExecuteScriptAsync(exJS)));
        }
        #endregion
        #region GroupDetails

        /// <summary>
        /// Leaves the group without waiting for WPP's result; true is returned whenever the script
        /// call itself completes.
        /// </summary>
        public static async Task<bool> leaveGroup(string GroupId, WebView2 webView21)
        {
            string EventName = "WPP.group.leave(" + JsString(GroupId) + ")";

            await webView21.ExecuteScriptAsync(EventName);
            return true;
        }

        public static async Task<bool> removeParticipants(string GroupId, string ParticipantNumber, WebView2 webView21)
        {
            CheckExecutingAssembly();

            ParticipantNumber = ParticipantNumber.EndsWith("@lid") ? ParticipantNumber : ParticipantNumber + "@c.us";
            string EventName = "WPP.group.removeParticipants(" + JsString(GroupId) + ", [" + JsString(ParticipantNumber) + "]);";
            await webView21.ExecuteScriptAsync(EventName);
            return true;
        }

        public static async Task<bool> groupDelete(string GroupId, WebView2 webView21)
        {
            CheckExecutingAssembly();

            string EventName = " WPP.chat.delete(" + JsString(GroupId) + ")";
            await webView21.ExecuteScriptAsync(EventName);
            return true;
        }

        /// <summary>
        /// Issues the same WPP.group.leave call as leaveGroup.
        /// </summary>
        public static async Task<bool> groupExit(string GroupId, WebView2 webView21)
        {
            CheckExecutingAssembly();

            string EventName = " WPP.group.leave(" + JsString(GroupId) + ")";
            await webView21.ExecuteScriptAsync(EventName);
            return true;
        }
        /// <summary>
        /// Asks WAPI.getGroupMembes to fill window.members for groupModel.GroupId and returns the
        /// entries as strings. After 500 ms it reads the length at most six times, half a second
        /// apart. A list still empty after that is read back as an empty array, giving an empty
        /// result.
        /// </summary>
        public static async Task<List<string>> GetGroupMembers(WAPI_GroupModel groupModel, WebView2 webView21)
        {
            CheckExecutingAssembly();

            List<string> members = new List<string>();
            string exJS = "window.members = [];";
            await webView21.ExecuteScriptAsync(exJS);
            exJS = "window.WAPI.getGroupMembes(" + JsString(groupModel.GroupId) + ",window.members)";
            await webView21.ExecuteScriptAsync(exJS);
            exJS = "window.members.length";
            string totalDone = "0";
            await Task.Delay(500);

            int attempts = 0;
            while (Convert.ToInt32(totalDone) == 0)
            {
                // Trace: each empty read bumps attempts. After the reads at attempts 0 through 5
                // it reaches 6, and the loop stops.
                if (attempts > 5) break;
                totalDone = await webView21.ExecuteScriptAsync(exJS);
                if (Convert.ToInt32(totalDone) == 0)
                {
                    await Task.Delay(500);
                    attempts++;
                }
            }

            string result = "";
            try
            {
                result = await webView21.CoreWebView2.ExecuteScriptAsync("window.members");
            }
            catch (Exception)
            {
            }
            if (result != "")
            {
                members = JsonConvert.DeserializeObject<List<string>>(result);
            }
            return members;
        }
        #endregion

        #region Contacts
        /// <summary>
        /// Lists chats carrying the named label through window.chatByLebel, polling the length up
        /// to eight times 500 ms apart. A JSON parse failure is swallowed and leaves the empty
        /// list.
        /// </summary>
        public static async Task<List<WAPI_ContactModel>> getAlChatsWithLabel(WebView2 webView21, string LableName)
        {
            CheckExecutingAssembly();

            List<WAPI_ContactModel> WAPI_ContactModelList = new List<WAPI_ContactModel>();

            string exJS = "window.chatByLebel = [];";
            await webView21.ExecuteScriptAsync(exJS);
            exJS = "WAPI.getAllChatsByLabelCustom(" + JsString(LableName) + ",window.chatByLebel);";
            await webView21.ExecuteScriptAsync(exJS);
            exJS = "window.chatByLebel.length";
            string totalDone = "0";
            await Task.Delay(500);

            int attempts = 0;
            while (Convert.ToInt32(totalDone) == 0)
            {
                if (attempts > 7)
                    break;

                totalDone = await webView21.ExecuteScriptAsync(exJS);
                await Task.Delay(500);
                attempts++;
            }

            string resultString = await webView21.CoreWebView2.ExecuteScriptAsync("window.chatByLebel");

            try
            {
                WAPI_ContactModelList = JsonConvert.DeserializeObject<List<WAPI_ContactModel>>(resultString);
            }
            catch (Exception)
            {
            }

            return WAPI_ContactModelList;
        }


        #endregion

        #region Validation
        /// <summary>
        /// Works like validateNumberInt but uses WAPI.checkNumberStatus3 and reads the numberExists
        /// field of the first entry. It returns 1 for true, 0 for anything else, and 3 if reading
        /// throws. The length is polled every second with no cap, so the call waits as long as the
        /// page takes to answer.
        /// </summary>
        public static async Task<int> validateNumberThreeInt(WebView2 webView21, string number)
        {
            CheckExecutingAssembly();

            string exJS = "window.IsNumberExistModel=[];";

            await webView21.ExecuteScriptAsync(exJS);
            exJS = "window.WAPI.checkNumberStatus3(" + JsString(number) + ",window.IsNumberExistModel)";
            await webView21.ExecuteScriptAsync(exJS);
            exJS = "window.IsNumberExistModel.length";
            string totalDone = "0";
            await Task.Delay(500);
            totalDone = await webView21.ExecuteScriptAsync(exJS);
            while (Convert.ToInt32(totalDone) == 0)
            {
                await Task.Delay(1000);
                totalDone = await webView21.ExecuteScriptAsync(exJS);
            }
            string result = "";
            try
            {
                exJS = "window.IsNumberExistModel[0].numberExists";
                result = await webView21.ExecuteScriptAsync(exJS);
            }
            catch (Exception)
            {
                return 3;
            }

            if (result == "true")
                return 1;
            else
                return 0;
        }
        /// <summary>
        /// Resolves a number through WAPI.queryExistsCustom and returns the first entry with every
        /// double quote removed. A read failure or an empty read returns the number as passed in.
        /// Polling has no cap.
        /// </summary>
        public static async Task<string> queryExists(WebView2 webView21, string number)
        {
            CheckExecutingAssembly();

            string defaultNumber = number.ToString();
            string exJS = "window.QueryExistModel=[];";
            await webView21.ExecuteScriptAsync(exJS);
            exJS = "window.WAPI.queryExistsCustom(" + JsString(number) + ",QueryExistModel)";
            await webView21.ExecuteScriptAsync(exJS);
            exJS = "window.QueryExistModel.length";

            string totalDone = "0";
            await Task.Delay(500);
            totalDone = await webView21.ExecuteScriptAsync(exJS);
            while (Convert.ToInt32(totalDone) == 0)
            {
                await Task.Delay(1000);
                totalDone = await webView21.ExecuteScriptAsync(exJS);
            }
            string result = "";
            try
            {

                while (result == "")
                {
                    exJS = "window.QueryExistModel[0]";
                    result = await webView21.ExecuteScriptAsync(exJS);
                }

            }
            catch (Exception)
            {
                return defaultNumber;
            }

            if (result == "")
                return defaultNumber;
            else
            {
                result = result.Replace("\"", "");
                return result;
            }
        }

        #endregion
        #region Sending functions
        public static async Task<bool> SendMessageFullGroup(WebView2 webView21, string number, int interval, string message, string messageId = null, ButtonHolderModel holder = null)
        {
            CheckExecutingAssembly();

            await markIsReadGroup(webView21, number);
            await Task.Delay(500);
            bool tagAll = false;
            if (message.Contains("@everyone") || message.Contains("@EVERYONE"))
            {
                tagAll = true;
                message = message.Replace("@everyone", "").Replace("@EVERYONE", "");
            }
            SendDirectMessageAsyncGroup(webView21, number, message, messageId, tagAll, holder);


            return true;
        }
        public static async Task<bool> SendMessageFull(WebView2 webView21, string number, int interval, string message, List<ButtonHolderModel> buttonsModel = null)
        {
            CheckExecutingAssembly();

            await markIsRead(webView21, number);
            await Task.Delay(500);
            SendDirectMessageAsync(webView21, number, message, buttonsModel);


            return true;
        }

        /// <summary>
        /// Shows the composing state in the group for interval milliseconds and then waits the same
        /// interval. A caller that awaits this therefore sends after the indicator time has passed.
        /// </summary>
        public static async Task<bool> markIsComposingGroup(WebView2 webView21, string GroupId, int interval)
        {
            CheckExecutingAssembly();

            string EventIN = "WPP.chat.markIsComposing(" + JsString(GroupId) + ", " + interval + ");";
            await webView21.ExecuteScriptAsync(EventIN);
            await Task.Delay(interval);

            return true;
        }

        /// <summary>
        /// Deletes one message in the chat by id and waits 200 ms; the two trailing flags are
        /// passed to WPP.chat.deleteMessage as they stand.
        /// </summary>
        public static async Task<bool> deleteMessage(WebView2 webView21, string groupId, string messageId)
        {
            CheckExecutingAssembly();

            string EventName = "WPP.chat.deleteMessage(" + JsString(groupId) + ",[" + JsString(messageId) + "],true, true)";
            await webView21.ExecuteScriptAsync(EventName);
            await Task.Delay(200);
            return true;
        }
        public static async Task<bool> removeUser(WebView2 webView21, string groupId, string number)
        {
            CheckExecutingAssembly();

            number = number.EndsWith("@lid", StringComparison.OrdinalIgnoreCase) ? number : number + "@c.us";
            string js = "WPP.group.removeParticipants(" + JsString(groupId) + ", " + JsString(number) + ");";
            await webView21.ExecuteScriptAsync(js);
            await Task.Delay(200);
            return true;
        }
        public static async Task<bool> openChatBottom(WebView2 webView21, string number)
        {
            CheckExecutingAssembly();

            if (number.Contains("@c.us"))
            {
                number = number.Replace("@c.us", "");
            }
            number = number.EndsWith("@lid") ? number : number + "@c.us";
            string EventName = "WPP.chat.openChatBottom(" + JsString(number) + ");";
            await webView21.ExecuteScriptAsync(EventName);
            await Task.Delay(200);
            return true;
        }
        public static async Task<bool> markIsReadGroup(WebView2 webView21, string GroupId)
        {
            CheckExecutingAssembly();

            string EventName = "WPP.chat.markIsRead(" + JsString(GroupId) + ");";
            await webView21.ExecuteScriptAsync(EventName);

            return true;
        }

        public static async Task<bool> markIsRead(WebView2 webView21, string number)
        {
            CheckExecutingAssembly();

            number = number.EndsWith("@lid") ? number : number + "@c.us";
            string EventName = "WPP.chat.markIsRead(" + JsString(number) + ");";
            await webView21.ExecuteScriptAsync(EventName);

            return true;
        }

        /// <summary>
        /// Returns the user part of this account's id with the JSON quotes stripped.
        /// </summary>
        public static async Task<string> getMyUserId(WebView2 webView21)
        {
            CheckExecutingAssembly();

            string userId = await webView21.ExecuteScriptAsync("WPP.conn.getMyUserId().user");
            userId = SanitiseString(userId);
            return userId;
        }

        /// <summary>
        /// Sends to a group or chat id exactly as given, choosing one of three scripts. It uses
        /// WAPI.sendButtons when a button holder is supplied, WAPI.sendMessage when there is no
        /// message to quote, and otherwise WPP.chat.sendTextMessage with quotedMsg set. Because it
        /// is async void, the caller cannot await it and no exception from it reaches the caller.
        /// </summary>
        public static async void SendDirectMessageAsyncGroup(WebView2 webView21, string to, string message, string messageId = null, bool tagAll = false, ButtonHolderModel buttonHolder = null)
        {
            CheckExecutingAssembly();

            if (buttonHolder != null)
            {
                string EventName = @"window.WAPI.sendButtons(" + JsString(to) + "," + JsString(message) + ",[ ";

                string enumData = "";
                // Builds a JavaScript array literal. For a reply button Yes and a URL button Site
                // the text becomes {id: '<new GUID>',text: "Yes"} , {text: "Site",'url': "..."}.
                // Reply buttons get a fresh GUID id on every send.
                foreach (var item in buttonHolder.buttons)
                {
                    if (enumData != "")
                        enumData += ",";
                    if (item.buttonTypeEnum == ButtonTypeEnum.ReplyButton)
                        enumData = enumData + " {id: '" + Guid.NewGuid().ToString() + "',text: " + JsString(item.text) + "} ";
                    else if (item.buttonTypeEnum == ButtonTypeEnum.UrlButton)
                        enumData = enumData + " {text: " + JsString(item.text) + ",'url': " + JsString(item.url) + "} ";
                    else if (item.buttonTypeEnum == ButtonTypeEnum.CallButton)
                        enumData = enumData + " {text: " + JsString(item.text) + ",'phoneNumber': " + JsString(item.phoneNumber) + "} ";
                }
                // tagAll is sent inside backticks, so the script receives the string True or False
                // from bool.ToString, not a JavaScript boolean.
                EventName = EventName + enumData + "]," + JsString(buttonHolder.title) + "," + JsString(buttonHolder.footer) + ",`" + tagAll.ToString() + "`)";
                await webView21.ExecuteScriptAsync(EventName);
            }
            else if (messageId == null)
            {
                string EventName = "window.WAPI.sendMessage(" + JsString(to) + "," + JsString(message) + ",null,`" + tagAll + "`)";

                await webView21.ExecuteScriptAsync(EventName);
            }
            else
            {
                string EventName = "WPP.chat.sendTextMessage(" + JsString(to) + "," + JsString(message) + ",{quotedMsg:" + JsString(messageId) + "})";

                await webView21.ExecuteScriptAsync(EventName);
            }
        }

        /// <summary>
        /// Asks WAPI.findChatCustom to push into window._findchat and returns true only when the
        /// first entry, quotes stripped, reads exactly true. The length is re-read back to back
        /// with no delay or cap until something arrives. Failures while reading the entry are
        /// swallowed and give false.
        /// </summary>
        public static async Task<bool> findChatLongSync(WebView2 webView21, string number)
        {
            CheckExecutingAssembly();

            string exJS = "window._findchat=[];";
            await webView21.ExecuteScriptAsync(exJS);
            exJS = "window.WAPI.findChatCustom(" + JsString(number) + ",window._findchat);";
            await webView21.ExecuteScriptAsync(exJS);

            exJS = "window._findchat.length";
            string totalDone = "0";
            await Task.Delay(500);
            totalDone = await webView21.ExecuteScriptAsync(exJS);
            while (Convert.ToInt32(totalDone) == 0)
            {
                totalDone = await webView21.ExecuteScriptAsync(exJS);
            }
            string result = "";
            try
            {
                exJS = "window._findchat[0]";
                while (result == "")
                {
                    result = await webView21.ExecuteScriptAsync(exJS);
                }
                result = SanitiseString(result);
            }
            catch (Exception)
            {
            }

            if (result == "true")
                return true;
            else
                return false;
        }
        public static async void SendDirectMessageAsync(WebView2 webView21, string to, string message, List<ButtonHolderModel> buttonHolder = null)
        {
            CheckExecutingAssembly();

            if (buttonHolder != null && buttonHolder.Count() > 0)
            {
                to = to.EndsWith("@lid") ? to : to + "@c.us";
                string EventName = @"window.WAPI.sendButtons(" + JsString(to) + "," + JsString(message) + ",[ ";
                string enumData = "";
                var buttonHolderModel = buttonHolder[0];
                foreach (var item in buttonHolderModel.buttons)
                {
                    if (enumData != "")
                        enumData += ",";
                    if (item.buttonTypeEnum == ButtonTypeEnum.ReplyButton)
                        enumData = enumData + " {id: '" + Guid.NewGuid().ToString() + "',text: " + JsString(item.text) + "} ";
                    else if (item.buttonTypeEnum == ButtonTypeEnum.UrlButton)
                        enumData = enumData + " {text: " + JsString(item.text) + ",'url': " + JsString(item.url) + "} ";
                    else if (item.buttonTypeEnum == ButtonTypeEnum.CallButton)
                        enumData = enumData + " {text: " + JsString(item.text) + ",'phoneNumber': " + JsString(item.phoneNumber) + "} ";
                }
                // Unlike the group variant, no tagAll argument is appended to the sendButtons call
                // here.
                EventName = EventName + enumData + "]," + JsString(buttonHolderModel.title) + "," + JsString(buttonHolderModel.footer) + ")";

                await webView21.ExecuteScriptAsync(EventName);
            }
            else
            {
                to = to.EndsWith("@lid") ? to : to + "@c.us";
                string EventName = "WAPI.sendMessage(" + JsString(to) + "," + JsString(message) + ")";

                await webView21.ExecuteScriptAsync(EventName);
            }
        }

        /// <summary>
        /// Sends a base64 file as a video to the id as given. When messageId is non-empty, a
        /// quotedMsg option is spliced into the options object so the file replies to that message.
        /// </summary>
        public static async Task<bool> SendVideoAsyncToGroup(WebView2 webView21, string GroupId, string ImageBase64, string caption, string fileName = "", string messageId = "")
        {
            CheckExecutingAssembly();

            string quotedMessage = "";
            if (messageId != "")
            {
                quotedMessage = ",quotedMsg:" + JsString(messageId);
            }
            string template = "WPP.chat.sendFileMessage(" + JsString(GroupId) + "," + JsString(ImageBase64) + ",{type: 'video',caption: " + JsString(caption) + ",filename: " + JsString(fileName) + quotedMessage + "})";
            await webView21.ExecuteScriptAsync(template);

            return true;
        }

        /// <summary>
        /// Calls WAPI.SendAttachmentAsync with the file data first and the number second. The
        /// number is passed exactly as given, with no suffix added.
        /// </summary>
        public static async Task<bool> SendAttachmentsync(WebView2 webView21, string number, string ImageBase64, string FileName, string caption, List<ButtonsModel> buttonsModel = null)
        {
            CheckExecutingAssembly();

            string template = "window.WAPI.SendAttachmentAsync(" + JsString(ImageBase64) + "," + JsString(number) + "," + JsString(FileName) + "," + JsString(caption) + ")";

            await webView21.ExecuteScriptAsync(template);
            return true;
        }


        /// <summary>
        /// Sends a file with optional buttons through WAPI.sendFileMessageWithButtons. With a
        /// holder, the last argument is an object literal {buttons: [...], title: ..., footer:
        /// ...}. Without one the argument is empty, leaving a trailing comma before the closing
        /// parenthesis, which JavaScript accepts as a four-argument call.
        /// </summary>
        public static async Task<bool> SendVideoAsync(WebView2 webView21, string number, string ImageBase64, string caption, string fileName = "", ButtonHolderModel buttonHoler = null)
        {
            CheckExecutingAssembly();

            string templateButtons = "";
            if (buttonHoler != null)
            {
                templateButtons += @"{ buttons: [ ";
                string enumData = "";
                foreach (var item in buttonHoler.buttons)
                {
                    if (enumData != "")
                        enumData += ",";
                    if (item.buttonTypeEnum == ButtonTypeEnum.ReplyButton)
                        enumData = enumData + @" {id: '" + Guid.NewGuid().ToString() + "',text: " + JsString(item.text) + "} ";
                    else if (item.buttonTypeEnum == ButtonTypeEnum.UrlButton)
                        enumData = enumData + @" {text: " + JsString(item.text) + ",'url': " + JsString(item.url) + "} ";
                    else if (item.buttonTypeEnum == ButtonTypeEnum.CallButton)
                        enumData = enumData + @" {text: " + JsString(item.text) + ",'phoneNumber': " + JsString(item.phoneNumber) + "} ";
                }
                templateButtons = templateButtons + enumData + "]";
                templateButtons += ",title: " + JsString(buttonHoler.title);
                templateButtons += ",footer:" + JsString(buttonHoler.footer) + "}";
            }

            // A bare number gets @c.us; an id ending in @lid is kept.
            string template = "WAPI.sendFileMessageWithButtons(" + JsString(number.EndsWith("@lid") ? number : (number + "@c.us")) + "," + JsString(ImageBase64) + "," + JsString(caption) + "," + JsString(fileName) + "," + templateButtons + ")";
            await webView21.ExecuteScriptAsync(template);
            return true;
        }

        public static async Task<bool> SendVideoAsyncGroup(WebView2 webView21, string groupId, string ImageBase64, string caption, string fileName = "", ButtonHolderModel buttonHoler = null)
        {
            CheckExecutingAssembly();

            string templateButtons = "";
            if (buttonHoler != null)
            {
                templateButtons += @"{ buttons: [ ";
                string enumData = "";
                foreach (var item in buttonHoler.buttons)
                {
                    if (enumData != "")
                        enumData += ",";
                    if (item.buttonTypeEnum == ButtonTypeEnum.ReplyButton)
                        enumData = enumData + @" {id: '" + Guid.NewGuid().ToString() + "',text: " + JsString(item.text) + "} ";
                    else if (item.buttonTypeEnum == ButtonTypeEnum.UrlButton)
                        enumData = enumData + @" {text: " + JsString(item.text) + ",'url': " + JsString(item.url) + "} ";
                    else if (item.buttonTypeEnum == ButtonTypeEnum.CallButton)
                        enumData = enumData + @" {text: " + JsString(item.text) + ",'phoneNumber': " + JsString(item.phoneNumber) + "} ";
                }
                templateButtons = templateButtons + enumData + "]";
                templateButtons += ",title: " + JsString(buttonHoler.title);
                templateButtons += ",footer:" + JsString(buttonHoler.footer) + "}";
            }

            bool tagAll = false;
            if (caption.Contains("@everyone") || caption.Contains("@EVERYONE"))
            {
                caption = caption.Replace("@everyone", "").Replace("@EVERYONE", "");
                tagAll = true;
            }


            string template = "WAPI.sendFileMessageToGroupWithButtons(" + JsString(groupId) + "," + JsString(ImageBase64) + "," + JsString(caption) + "," + JsString(fileName) + ",`" + tagAll.ToString() + "`," + templateButtons + ")";
            await webView21.ExecuteScriptAsync(template);
            return true;
        }

        public static async void SendDirectMessage(WebView2 webView21, string to, string message)
        {
            CheckExecutingAssembly();

            string EventName = "WAPI.sendMessageToID(" + JsString(to.EndsWith("@lid") ? to : (to + "@c.us")) + "," + JsString(message) + ")";

            await webView21.ExecuteScriptAsync(EventName);
        }

        public static async Task<bool> SendsendVCardContactMessage(WebView2 webView21, string to, string number, string name)
        {
            CheckExecutingAssembly();

            if (to.IndexOf("@g.us") <= -1)
            {
                if (!to.EndsWith("@lid"))
                {
                    to = to + "@c.us";
                }
            }
            string EventName = "WPP.chat.sendVCardContactMessage(" + JsString(to) + ", {id: " + JsString(number.EndsWith("@lid") ? number : number + "@c.us") + ",name: " + JsString(name) + "});";

            await webView21.ExecuteScriptAsync(EventName);
            return true;
        }

        /// <summary>
        /// The target id follows the same suffix rules as SendsendVCardContactMessage.
        /// </summary>
        public static async Task<bool> SendLocationMessage(WebView2 webView21, string to, string lat, string lng, string name, string address, string url)
        {
            CheckExecutingAssembly();

            if (to.IndexOf("@g.us") <= -1)
            {
                if (!to.EndsWith("@lid"))
                {
                    to = to + "@c.us";
                }
            }
            // Coordinates arrive as strings and are converted in the page with Number(), so "12.5"
            // becomes 12.5 while non-numeric text becomes NaN.
            string EventName = "WPP.chat.sendLocationMessage(" + JsString(to) + ", {lat: Number(" + JsString(lat) + "),lng: Number(" + JsString(lng) + "),name: " + JsString(name) + ", address: " + JsString(address) + ", url: " + JsString(url) + " });";

            await webView21.ExecuteScriptAsync(EventName);
            return true;
        }

        /// <summary>
        /// Serializes the list model with Newtonsoft.Json straight into the script as an object
        /// literal, so the model's serialized property names are the option names the page
        /// receives. The target id is used as given.
        /// </summary>
        public static async Task<bool> SendListMessageToGroup(WebView2 webView21, string to, ListMessageModel listMessageModel)
        {
            CheckExecutingAssembly();

            string str = "WPP.chat.sendListMessage(" + JsString(to) + ", ";
            string jsondata = JsonConvert.SerializeObject(listMessageModel);
            str = str + jsondata + ");";
            await webView21.ExecuteScriptAsync(str);
            return true;
        }

        public static async Task<bool> SendListMessage(WebView2 webView21, string to, ListMessageModel listMessageModel)
        {
            CheckExecutingAssembly();

            to = to.EndsWith("@lid") ? to : to + "@c.us";
            string str = "WPP.chat.sendListMessage(" + JsString(to) + ", ";
            string jsondata = JsonConvert.SerializeObject(listMessageModel);
            str = str + jsondata + ");";
            await webView21.ExecuteScriptAsync(str);
            return true;
        }

        /// <summary>
        /// Only the exact text false counts as not a business account; any other reply, null
        /// included, returns true.
        /// </summary>
        public static async Task<bool> isBusiness(WebView2 webView21)
        {
            CheckExecutingAssembly();

            string JsonResult = await webView21.ExecuteScriptAsync("WPP.profile.isBusiness()");

            if (JsonResult == "false")
                return false;
            else
                return true;
        }
        #endregion
        #region Labels menage
        /// <summary>
        /// Fills window.alllabels through WAPI.getAllLabelsCustom and loops until its length is
        /// non-zero. The first read is immediate and later ones come 500 ms apart. Read or
        /// conversion errors are swallowed and retried, and after eight reads that find no label
        /// the empty list is returned.
        /// </summary>
        public static async Task<List<LableModel>> getAllLabels(WebView2 webView21)
        {
            CheckExecutingAssembly();

            List<LableModel> labels = new List<LableModel>();

            string extJS = "window.alllabels=[];";
            await webView21.ExecuteScriptAsync(extJS);
            await Task.Delay(500);

            string command = "WAPI.getAllLabelsCustom(window.alllabels)";
            await webView21.ExecuteScriptAsync(command);
            await Task.Delay(500);
            extJS = "window.alllabels.length;";


            int totalCount = 0;
            int totalcheck = 0;
            while (totalCount == 0 && totalcheck < 8)
            {
                try
                {
                    if (totalcheck > 0)
                        await Task.Delay(500);
                    var totalRow = await webView21.ExecuteScriptAsync(extJS);
                    totalCount = Convert.ToInt32(totalRow);
                    totalcheck++;
                }
                catch (Exception ex)
                {

                }
            }

            var result = await webView21.ExecuteScriptAsync("window.alllabels");
            labels = JsonConvert.DeserializeObject<List<LableModel>>(result);

            return labels;
        }


        /// <summary>
        /// Switches the page's chat list to the given label id. The script call is not awaited, so
        /// the method returns before it runs.
        /// </summary>
        public static void filterchatsByLabel(WebView2 webView21, string id)
        {
            CheckExecutingAssembly();

            string label = "WPP.chat.setChatList(`labels`," + JsString(id) + ") ";
            webView21.ExecuteScriptAsync(label);
        }
        /// <summary>
        /// Passes the filter type to WAPI.filterchats without awaiting the call.
        /// </summary>
        public static void filterchats(WebView2 webView21, string type)
        {
            CheckExecutingAssembly();

            string label = "window.WAPI.filterchats(" + JsString(type) + ")";
            webView21.ExecuteScriptAsync(label);
        }
        #endregion

        /// <summary>
        /// Reports whether a WPP object exists in the page. typeof comes back as the JSON string
        /// "\"undefined\"", which SanitiseString unquotes for the comparison. A thrown error
        /// reports false.
        /// </summary>
        public static async Task<bool> isWPPinjectedAsync(WebView2 webView21)
        {
            CheckExecutingAssembly();

            bool isBootstrapped = false;
            try
            {
                string typeofWPP = SanitiseString(await webView21.ExecuteScriptAsync("typeof(WPP)"));
                isBootstrapped = typeofWPP != "undefined";
            }
            catch (Exception)
            {
                return false;
            }
            return isBootstrapped;
        }

        /// <summary>
        /// Performs the same check as isWPPinjectedAsync.
        /// </summary>
        public static async Task<bool> isWPPinjected(WebView2 webView21)
        {
            CheckExecutingAssembly();

            bool isBootstrapped = false;
            try
            {
                string typeofWPP = SanitiseString(await webView21.ExecuteScriptAsync("typeof(WPP)"));
                isBootstrapped = typeofWPP != "undefined";
            }
            catch (Exception)
            {
                return false;
            }
            return isBootstrapped;
        }

        /// <summary>
        /// Reads saved contacts through window.chats. The length is read up to eight times 500 ms
        /// apart, so an account with no saved contacts gets the empty list. Every later failure is
        /// swallowed, and the method returns whatever list it holds at that point.
        /// </summary>
        public static async Task<List<WAPI_ContactModel>> getMyContacts(WebView2 webView21)
        {
            CheckExecutingAssembly();

            List<WAPI_ContactModel> WAPI_ContactModelList = new List<WAPI_ContactModel>();

            try
            {
                string exJS = "window.chats = [];";
                await webView21.ExecuteScriptAsync(exJS);
                exJS = "WAPI.getAllSavedContacts(window.chats);";
                await webView21.ExecuteScriptAsync(exJS);
                exJS = "window.chats.length";
                string totalDone = "0";
                await Task.Delay(500);

                int attempts = 0;
                while (Convert.ToInt32(totalDone) == 0 && attempts++ < 8)
                {
                    if (attempts > 1)
                        await Task.Delay(500);
                    totalDone = await webView21.ExecuteScriptAsync(exJS);
                }

                string resultString = "";
                try
                {
                    resultString = await webView21.CoreWebView2.ExecuteScriptAsync("window.chats");
                }
                catch (Exception)
                {
                }
                try
                {
                    WAPI_ContactModelList = JsonConvert.DeserializeObject<List<WAPI_ContactModel>>(resultString);
                }
                catch (Exception)
                {
                }

            }
            catch (Exception)
            {
            }
            return WAPI_ContactModelList;
        }
        /// <summary>
        /// Holds the outcome text of the latest JoinGroupAsync call that did not succeed. It is
        /// cleared at the start of each call and shared by all callers.
        /// </summary>
        public static string GroupJoinFaildReson = "";
        /// <summary>
        /// Joins a group from a link through WAPI.joinGroup and reads the first pushed entry with
        /// quotes stripped. Success returns true. failed or any other text returns false and stores
        /// that text in GroupJoinFaildReson, while an empty read returns false with no reason. The
        /// length is polled at most sixteen times, 500 ms apart.
        /// </summary>
        public static async Task<bool> JoinGroupAsync(WebView2 webView21, string GroupLink)
        {
            CheckExecutingAssembly();

            GroupJoinFaildReson = "";
            string exJS = "window._groupJoinResult=[]";
            await webView21.ExecuteScriptAsync(exJS);
            exJS = " window.WAPI.joinGroup(" + JsString(GroupLink) + ",window._groupJoinResult)";
            await webView21.ExecuteScriptAsync(exJS);
            exJS = "window._groupJoinResult.length";
            string totalDone = "0";
            await Task.Delay(500);
            int _counter = 0;
            while (Convert.ToInt32(totalDone) == 0)
            {
                // After sixteen empty reads the counter exceeds 15 and totalDone is forced to 1 to
                // leave the loop; the entry is then read anyway.
                if (_counter > 15)
                {
                    totalDone = "1";
                }
                else
                {
                    totalDone = await webView21.ExecuteScriptAsync(exJS);
                    _counter++;
                    await Task.Delay(500);
                }
            }
            string result = "";
            try
            {
                while (result == "")
                {
                    result = await webView21.CoreWebView2.ExecuteScriptAsync("window._groupJoinResult[0]");
                }

            }
            catch (Exception)
            {
            }
            // The entry arrives as JSON text, so quotes are stripped before it is compared with
            // Success and failed.
            result = SanitiseString(result);
            if (result == "failed")
            {
                GroupJoinFaildReson = result;
                return false;
            }
            else if (result == "")
            {
                return false;
            }
            else if (result == "Success")
            {
                return true;
            }
            else
            {
                GroupJoinFaildReson = result;
                return false;
            }
        }

        /// <summary>
        /// Lists chats through WAPI.getAllChatsCustom2 into window.State. The length is read up to
        /// eight times 500 ms apart, so an account with no chats gets the empty list, and a parse
        /// failure leaves the empty list.
        /// </summary>
        public static async Task<List<WAPI_ContactModel>> getAllChats(WebView2 webView21)
        {
            CheckExecutingAssembly();

            List<WAPI_ContactModel> WAPI_ContactModelList = new List<WAPI_ContactModel>();

            string exJS = "window.State = [];";
            await webView21.ExecuteScriptAsync(exJS);
            exJS = "WAPI.getAllChatsCustom2(window.State);";
            await webView21.ExecuteScriptAsync(exJS);
            exJS = "window.State.length";
            string totalDone = "0";
            await Task.Delay(500);

            int attempts = 0;
            while (Convert.ToInt32(totalDone) == 0 && attempts++ < 8)
            {
                if (attempts > 1)
                    await Task.Delay(500);
                totalDone = await webView21.ExecuteScriptAsync(exJS);
            }

            string resultString = await webView21.CoreWebView2.ExecuteScriptAsync("window.State");
            try
            {
                WAPI_ContactModelList = JsonConvert.DeserializeObject<List<WAPI_ContactModel>>(resultString);
            }
            catch (Exception)
            {
            }
            return WAPI_ContactModelList;
        }
        /// <summary>
        /// Reads chatTemplate.csv from folderPath and runs its whole text as script in the page. It
        /// returns the string true on success or the exception message on failure, so callers
        /// compare the text rather than test a bool.
        /// </summary>
        public static async Task<string> InjectWapi(WebView2 webView21, string folderPath)
        {
            CheckExecutingAssembly();

            try
            {
                string qry = System.IO.File.ReadAllText(folderPath + "\\chatTemplate.csv");
                await webView21.ExecuteScriptAsync(qry);
                return "true";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Removes every double quote, not only the outer pair, turning a JSON string result such
        /// as "\"Success\"" into Success. An empty string is returned as is.
        /// </summary>
        private static string SanitiseString(string strim)
        {
            if (strim != "")
            {
                strim = strim.Replace("\"", "");
            }
            return strim;
        }

        /// <summary>
        /// Turns any value into a JSON string literal, which is also a valid JavaScript string
        /// literal. Quotes and backslashes are escaped, so O'Brien "Jr" becomes "O'Brien \"Jr\"",
        /// and null becomes "".
        /// </summary>
        private static string JsString(object value)
        {
            return JsonConvert.SerializeObject(value?.ToString() ?? "");
        }

        /// <summary>
        /// Fetches business profile details for one number through window.bpResults and returns the
        /// first entry. The length is re-read back to back with no delay or cap before the array is
        /// read.
        /// </summary>
        public static async Task<BusinessProfileModel> getBusinessProfile(WebView2 webView21, string number)
        {
            BusinessProfileModel businessProfileModel = new BusinessProfileModel();
            string qry = "window.bpResults = [];";
            await webView21.ExecuteScriptAsync(qry);
            qry = "WAPI.getBusinessProfileDetails(" + JsString(number) + ",window.bpResults)";
            await webView21.ExecuteScriptAsync(qry);
            qry = "window.bpResults.length";
            string totalDone = "0";
            await Task.Delay(500);

            while (Convert.ToInt32(totalDone) == 0)
            {
                totalDone = await webView21.ExecuteScriptAsync(qry);
            }
            qry = "window.bpResults;";
            var results = await webView21.ExecuteScriptAsync(qry);
            var models = JsonConvert.DeserializeObject<List<BusinessProfileModel>>(results);
            if (models.Count() > 0)
                businessProfileModel = models[0];
            return businessProfileModel;
        }
        public static async Task<bool> openAllchat(WebView2 webView21, List<string> numbers)
        {
            string qry = "window.oochatread = [];";
            // Invoke marshals onto the control's UI thread. Each lambda starts its script call
            // before Invoke returns, so the reset is issued ahead of the request.
            webView21.Invoke(new MethodInvoker(async () => await webView21.ExecuteScriptAsync(qry)));
            string numdata = String.Join(",", numbers.Select(JsString));
            qry = "WAPI.openAllchat([" + numdata + "],window.oochatread)";
            webView21.Invoke(new MethodInvoker(async () => await webView21.ExecuteScriptAsync(qry)));
            qry = "window.oochatread.length";
            string totalDone = "0";
            // Thread.Sleep blocks the calling thread for 500 ms before polling starts.
            System.Threading.Thread.Sleep(500);
            while (Convert.ToInt32(totalDone) == 0)
            {
                totalDone = await webView21.ExecuteScriptAsync(qry);
                await Task.Delay(1000);
            }
            return true;
        }
        public static async Task<List<NumberFilterFReturnModel>> validateNumber3(List<ContactModel> contactModellist, int EveryNum, int SleepTime, WebView2 webView21)
        {
            CheckExecutingAssembly();

            List<NumberFilterFReturnModel> statuses = new List<NumberFilterFReturnModel>();
            try
            {
                string qry = "window.statuses = [];";
                await webView21.ExecuteScriptAsync(qry);
                await Task.Delay(500);
                List<string> AllNo = contactModellist.Select(x => x.number).ToList();
                string numbers = JsonConvert.SerializeObject(AllNo.Select(x => x?.ToString() ?? "").ToList());
                qry = @"WAPI.checkNumberStatus4(" + numbers + ",window.statuses);";
                await webView21.ExecuteScriptAsync(qry);
                qry = "window.statuses.length";
                string totalDone = "0";
                await Task.Delay(500);
                totalDone = await webView21.ExecuteScriptAsync(qry);
                // Ends only once the page has pushed at least one entry per contact; there is no
                // cap.
                while (Convert.ToInt32(totalDone) < contactModellist.Count)
                {
                    await Task.Delay(1000);
                    totalDone = await webView21.ExecuteScriptAsync(qry);
                }
                qry = "window.statuses;";
                string outPutJson = await webView21.ExecuteScriptAsync(qry);
                // Makes one repeat read if the first read came back empty.
                if (outPutJson == "")
                {
                    outPutJson = await webView21.ExecuteScriptAsync(qry);
                }

                statuses = JsonConvert.DeserializeObject<List<NumberFilterFReturnModel>>(outPutJson);
                if (statuses == null)
                {
                    await Task.Delay(500);
                    statuses = JsonConvert.DeserializeObject<List<NumberFilterFReturnModel>>(outPutJson);
                }
                foreach (NumberFilterFReturnModel item in statuses)
                {
                    item.id = item.id.Replace("@c.us", "");
                }
                return statuses;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }



    }
}
