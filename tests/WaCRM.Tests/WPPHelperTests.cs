/*
 * These xUnit tests drive WPPHelper against a fresh WebView2 page per test and check either the
 * value the helper returns or the page state that follows. Page injects the script from the stubs
 * folder, insists that injection answers "true", and only then fills the page's Account with
 * users, contacts, labels, groups and open chats. Read deserializes whatever JSON text
 * ExecuteScriptAsync hands back, and LastMessage uses Read to fetch the newest message of a chat.
 * The tests that watch posted web messages subscribe to WebMessageReceived before they register
 * the page callback.
 */
using Microsoft.Web.WebView2.WinForms;
using Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WaCRM;
using WASender.enums;
using WASender.Models;
using Xunit;

// One class, so that the tests run one at a time: WPPHelper keeps static state.
public class WPPHelperTests
{
    /// <summary>
    /// The folder is looked up next to the test binaries. A path without the page files makes
    /// InjectWapi return an error that names chatTemplate.csv instead of "true".
    /// </summary>
    private static readonly string Stubs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs");

    // I am 100; Ann (200, a business, saved) and Bob (300) are users; Ann has written twice.
    private const string Fill = @"
Object.assign(Account, {
    me: '100', business: true,
    users: [{ number: '100', name: 'Me' }, { number: '300', name: 'Bob' },
        { number: '200', name: 'Ann', profile: { description: 'Bakery', email: 'ann@example.com', website: 'https://ann.example', address: '1 Main St' } }],
    contacts: [{ number: '200', name: 'Ann' }],
    labels: [{ id: '1', name: 'New' }, { id: '2', name: 'Paid' }],
    groups: [{ id: 'G1@g.us', name: 'Team', participants: ['100@c.us', '200@c.us', '300@c.us'], inviteCode: 'ABC' },
        { id: 'G2@g.us', name: 'Club', participants: ['200@c.us'], inviteCode: 'XYZ' }]
});
Account.openChat('G1@g.us');
Account.openChat('200').labels.push('1');
Account.receive('200', 'one'); Account.receive('200', 'two');";

    /// <summary>
    /// Every call builds its own WebView2, so page state never carries from one test to the next,
    /// though WPPHelper's static fields still do.
    /// </summary>
    private static async Task<WebView2> Page()
    {
        var web = new WebView2();
        // Fill writes to Account, which a blank page does not define, so injection must succeed
        // before Fill runs.
        Assert.Equal("true", await WPPHelper.InjectWapi(web, Stubs));
        // The result is ignored, and a script that throws yields "null" instead of an exception. A
        // mistake in Fill would therefore show up only as later failed assertions.
        await web.ExecuteScriptAsync(Fill);
        return web;
    }

    /// <summary>
    /// When the script's value is undefined or the script throws, the text is "null", so reference
    /// types such as JObject or string[] come back null.
    /// </summary>
    private static async Task<T> Read<T>(WebView2 web, string script)
    {
        return JsonConvert.DeserializeObject<T>(await web.ExecuteScriptAsync(script));
    }

    private static Task<JObject> LastMessage(WebView2 web, string chat)
    {
        return Read<JObject>(web, "Account.chat('" + chat + "').messages.slice(-1)[0]");
    }

    private static ButtonHolderModel Holder()
    {
        // Each ButtonTypeEnum value appears once, in the order that AssertButtons expects back.
        return new ButtonHolderModel
        {
            title = "Menu",
            footer = "Shop",
            buttons = new List<ButtonsModel>
            {
                new ButtonsModel { text = "Yes", buttonTypeEnum = ButtonTypeEnum.ReplyButton },
                new ButtonsModel { text = "Site", url = "https://shop.example", buttonTypeEnum = ButtonTypeEnum.UrlButton },
                new ButtonsModel { text = "Call", phoneNumber = "555", buttonTypeEnum = ButtonTypeEnum.CallButton }
            }
        };
    }

    private static void AssertButtons(JObject message)
    {
        Assert.Equal("Menu", (string)message["title"]);
        Assert.Equal("Shop", (string)message["footer"]);
        var buttons = (JArray)message["buttons"];
        Assert.Equal(new[] { "Yes", "Site", "Call" }, buttons.Select(b => (string)b["text"]));
        // Holder gives no id, so this checks that the reply button picked one up on the way to the
        // page.
        Assert.NotNull((string)buttons[0]["id"]);
        Assert.Equal("https://shop.example", (string)buttons[1]["url"]);
        Assert.Equal("555", (string)buttons[2]["phoneNumber"]);
    }

    [Fact]
    public async Task BlankPageHasNoWPPAndIsNotInited()
    {
        // InjectWapi is never called on this control, so all three checks are expected to be
        // false.
        var web = new WebView2();
        Assert.False(await WPPHelper.isWPPinjected(web));
        Assert.False(await WPPHelper.isWPPinjectedAsync(web));
        Assert.False(await WPPHelper.isWaInited(web));
    }

    [Fact]
    public async Task InjectWapiLoadsThePageOrGivesTheError()
    {
        var web = new WebView2();
        // A failed injection leaves the page uninjected, and the same control then accepts a
        // second InjectWapi with the right folder.
        string error = await WPPHelper.InjectWapi(web, Path.Combine(Stubs, "missing"));
        Assert.NotEqual("true", error);
        Assert.Contains("chatTemplate.csv", error);
        Assert.False(await WPPHelper.isWPPinjected(web));

        Assert.Equal("true", await WPPHelper.InjectWapi(web, Stubs));
        Assert.True(await WPPHelper.isWPPinjected(web));
        Assert.True(await WPPHelper.isWPPinjectedAsync(web));
        Assert.True(await WPPHelper.isWaInited(web));
    }

    [Fact]
    public async Task IsListReadyWaitsForThePageOnce()
    {
        var web = await Page();
        // The flag is static and another test may have left it true, so it is reset to make
        // isListReady do its wait. The flag is expected to be true afterwards.
        WPPHelper.isReadynesschecked = false;
        Assert.Equal("done", await WPPHelper.isListReady(web));
        Assert.True(WPPHelper.isReadynesschecked);
        Assert.Equal("true", await web.ExecuteScriptAsync("window._isready[0]"));
    }

    [Fact]
    public async Task ValidateNumberIntTellsRegisteredFromUnknown()
    {
        var web = await Page();
        // Registered means present in Account.users. 200 is a user and gives 1, while 999 is not
        // and gives 0.
        Assert.Equal(1, await WPPHelper.validateNumberInt(web, "200"));
        Assert.Equal(0, await WPPHelper.validateNumberInt(web, "999"));
    }

    [Fact]
    public async Task ValidateNumberThreeIntTellsRegisteredFromUnknown()
    {
        var web = await Page();
        Assert.Equal(1, await WPPHelper.validateNumberThreeInt(web, "300"));
        Assert.Equal(0, await WPPHelper.validateNumberThreeInt(web, "999"));
    }

    [Fact]
    public async Task ValidateNumber3GivesEachNumbersStatus()
    {
        var web = await Page();
        var contacts = new List<ContactModel> { new ContactModel { number = "200" }, new ContactModel { number = "999" } };
        // The statuses come back in the same order as contacts: 200 exists and 999 does not.
        var statuses = await WPPHelper.validateNumber3(contacts, 10, 0, web);
        Assert.Equal(new[] { "200", "999" }, statuses.Select(s => s.id));
        Assert.Equal(new[] { true, false }, statuses.Select(s => s.numberExists));
    }

    [Fact]
    public async Task QueryExistsGivesTheUsersId()
    {
        var web = await Page();
        // A registered user comes back with the "@c.us" suffix added. An unknown number gives the
        // string "false", not null.
        Assert.Equal("200@c.us", await WPPHelper.queryExists(web, "200"));
        Assert.Equal("false", await WPPHelper.queryExists(web, "999"));
    }

    [Fact]
    public async Task FindChatLongSyncTellsWhetherAChatExists()
    {
        var web = await Page();
        // 300 is a user but Fill never opened a chat with it, so the check is about chats, not
        // users.
        Assert.True(await WPPHelper.findChatLongSync(web, "200"));
        Assert.False(await WPPHelper.findChatLongSync(web, "300"));
    }

    [Fact]
    public async Task GetMyUserIdAndIsBusinessReadMyAccount()
    {
        var web = await Page();
        // getMyUserId gives Account.me bare, without a suffix. isBusiness reads the live value,
        // since flipping Account.business changes the next answer.
        Assert.Equal("100", await WPPHelper.getMyUserId(web));
        Assert.True(await WPPHelper.isBusiness(web));
        await web.ExecuteScriptAsync("Account.business = false");
        Assert.False(await WPPHelper.isBusiness(web));
    }

    [Fact]
    public async Task GetBusinessProfileReadsAUsersProfile()
    {
        var web = await Page();
        var profile = await WPPHelper.getBusinessProfile(web, "200");
        Assert.Equal("Bakery", profile.description);
        Assert.Equal("ann@example.com", profile.email);
        Assert.Equal("https://ann.example", profile.website);
        Assert.Equal("1 Main St", profile.address);
        // 300 has no profile, but the call still returns an object, with null fields.
        Assert.Null((await WPPHelper.getBusinessProfile(web, "300")).description);
    }

    [Fact]
    public async Task GetMyContactsListsSavedContacts()
    {
        var web = await Page();
        // Users 100 and 300 are not in Account.contacts, so only 200 is listed.
        var contact = Assert.Single(await WPPHelper.getMyContacts(web));
        Assert.Equal("200", contact.number);
        Assert.Equal("Ann", contact.name);

        await web.ExecuteScriptAsync("Account.contacts = []");
        Assert.Empty(await WPPHelper.getMyContacts(web));
    }

    [Fact]
    public async Task GetAllChatsListsEveryChat()
    {
        var web = await Page();
        var chats = await WPPHelper.getAllChats(web);
        // The order follows the openChat calls in Fill, group first. A group chat's name is the
        // group name and a user chat's name is the user's name.
        Assert.Equal(new[] { "G1@g.us", "200" }, chats.Select(c => c.number));
        Assert.Equal(new[] { "Team", "Ann" }, chats.Select(c => c.name));

        await web.ExecuteScriptAsync("Account.chats = []");
        Assert.Empty(await WPPHelper.getAllChats(web));
    }

    [Fact]
    public async Task LabelsListAndSelectChats()
    {
        var web = await Page();
        Assert.Equal(new[] { "New", "Paid" }, (await WPPHelper.getAllLabels(web)).Select(l => l.name));
        // getAlChatsWithLabel takes a label name ("New"), while filterchatsByLabel takes a label
        // id ("1"), the value stored in the chat's labels. A name that matches no label gives an
        // empty list.
        Assert.Equal("200", Assert.Single(await WPPHelper.getAlChatsWithLabel(web, "New")).number);
        Assert.Empty(await WPPHelper.getAlChatsWithLabel(web, "Nope"));

        // This call is not awaited, and the read right after it expects the filter to be in place
        // already.
        WPPHelper.filterchatsByLabel(web, "1");
        // chatList holds suffixed ids, even though the chat was opened as the bare '200'.
        Assert.Equal(new[] { "200@c.us" }, await Read<string[]>(web, "Account.chatList"));

        await web.ExecuteScriptAsync("Account.labels = []");
        Assert.Empty(await WPPHelper.getAllLabels(web));
    }

    [Fact]
    public async Task FilterchatsShowsUnreadGroupsOrAll()
    {
        var web = await Page();
        WPPHelper.filterchats(web, "unread");
        // Only chat 200 has unread messages, the two that Fill received. The group chat has none,
        // so "unread" shows just 200 and "groups" just G1.
        Assert.Equal(new[] { "200@c.us" }, await Read<string[]>(web, "Account.chatList"));
        WPPHelper.filterchats(web, "groups");
        Assert.Equal(new[] { "G1@g.us" }, await Read<string[]>(web, "Account.chatList"));
        WPPHelper.filterchats(web, "all");
        Assert.Equal(2, (await Read<string[]>(web, "Account.chatList")).Length);
    }

    [Fact]
    public async Task GetMyGroupsAndDetailsListOnlyGroupsIAmIn()
    {
        var web = await Page();
        // G2's only participant is 200, so 100 is not in it and only G1 counts. ParticipantsCount
        // 3 includes the account's own 100.
        var group = Assert.Single(await WPPHelper.getMyGroups(web));
        Assert.Equal("G1@g.us", group.GroupId);
        Assert.Equal("Team", group.GroupName);
        var details = Assert.Single(await WPPHelper.getAllGroupsDetails(web));
        Assert.Equal("G1@g.us", details.GroupId);
        Assert.Equal(3, details.ParticipantsCount);
    }

    [Fact]
    public async Task GetMyGroupsReadsMoreThanAHundredInSlices()
    {
        var web = await Page();
        // Every added group lists 100 as a participant, so together with G1 the expected total is
        // 1 + 250 = 251.
        await web.ExecuteScriptAsync("for (var i = 0; i < 250; i++) Account.groups.push({ id: i + '@g.us', name: 'g' + i, participants: ['100@c.us'] })");
        var groups = await WPPHelper.getMyGroups(web);
        Assert.Equal(251, groups.Count);
        // 251 distinct ids out of 251 results means each group came once, with none repeated or
        // dropped where one slice ends and the next begins.
        Assert.Equal(251, groups.Select(g => g.GroupId).Distinct().Count());
    }

    [Fact]
    public async Task GetGroupMembersListsParticipantNumbers()
    {
        var web = await Page();
        // The group model carries only GroupId here. The numbers come back bare, without "@c.us",
        // and include the account's own 100.
        var members = await WPPHelper.GetGroupMembers(new WAPI_GroupModel { GroupId = "G1@g.us" }, web);
        Assert.Equal(new[] { "100", "200", "300" }, members);
    }

    [Fact]
    public async Task CalculateSpamCountsMembersNotSaved()
    {
        var web = await Page();
        // G1 has participants 100, 200 and 300, but the expected total is 2. Of 200 and 300, only
        // 300 is not a saved contact, so 1 of 2 gives 50.
        var spam = await WPPHelper.calculateSpam("G1@g.us", web);
        Assert.Equal("G1@g.us", spam.GroupId);
        Assert.Equal(2, spam.TotalMembers);
        Assert.Equal(1, spam.SpamMembers);
        Assert.Equal(50, spam.Persentage);
    }

    [Fact]
    public async Task JoinGroupAsyncJoinsOrGivesTheReason()
    {
        var web = await Page();
        // The code after "/invite/" is matched against a group's inviteCode, and XYZ is G2's.
        // After a success the static reason is expected to be the empty string.
        Assert.True(await WPPHelper.JoinGroupAsync(web, "https://chat.example/invite/XYZ"));
        Assert.Equal("", WPPHelper.GroupJoinFaildReson);
        Assert.Equal("true", await web.ExecuteScriptAsync("Account.group('G2@g.us').participants.indexOf('100@c.us') >= 0"));

        // A repeat join is expected to fail with a reason containing "already", and an unknown
        // code with exactly "failed".
        Assert.False(await WPPHelper.JoinGroupAsync(web, "https://chat.example/invite/XYZ"));
        Assert.Contains("already", WPPHelper.GroupJoinFaildReson);
        Assert.False(await WPPHelper.JoinGroupAsync(web, "https://chat.example/invite/NOPE"));
        Assert.Equal("failed", WPPHelper.GroupJoinFaildReson);
    }

    [Fact]
    public async Task LeaveGroupAndGroupExitTakeMeOut()
    {
        var web = await Page();
        // Putting 100 into G2 first gives groupExit a group to leave, so after both calls
        // getMyGroups is empty.
        await web.ExecuteScriptAsync("Account.group('G2@g.us').participants.push('100@c.us')");
        Assert.True(await WPPHelper.leaveGroup("G1@g.us", web));
        Assert.True(await WPPHelper.groupExit("G2@g.us", web));
        Assert.Empty(await WPPHelper.getMyGroups(web));
    }

    [Fact]
    public async Task RemoveParticipantsAndRemoveUserTakeOutMembers()
    {
        var web = await Page();
        // removeParticipants takes the group first and the web view last, while removeUser takes
        // the web view first. Both take bare numbers, and the participants kept are suffixed.
        Assert.True(await WPPHelper.removeParticipants("G1@g.us", "300", web));
        Assert.True(await WPPHelper.removeUser(web, "G1@g.us", "200"));
        Assert.Equal(new[] { "100@c.us" }, await Read<string[]>(web, "Account.group('G1@g.us').participants"));
    }

    [Fact]
    public async Task GroupDeleteRemovesTheChat()
    {
        var web = await Page();
        // After groupDelete the chat itself is gone, not only the membership.
        Assert.True(await WPPHelper.groupDelete("G1@g.us", web));
        Assert.False(await WPPHelper.findChatLongSync(web, "G1@g.us"));
    }

    [Fact]
    public async Task SignatureIsAddedUntilDisabled()
    {
        var web = await Page();
        // The signature is joined to the text with a newline, and it stays on for every send until
        // it is disabled.
        Assert.True(await WPPHelper.enableMessageSigneture(web, "Regards"));
        await WPPHelper.SendMessageFull(web, "200", 0, "Hi");
        Assert.Equal("Hi\nRegards", (string)(await LastMessage(web, "200"))["body"]);

        Assert.True(await WPPHelper.disableMessageSigneture(web));
        await WPPHelper.SendMessageFull(web, "200", 0, "Hi");
        Assert.Equal("Hi", (string)(await LastMessage(web, "200"))["body"]);
    }

    [Fact]
    public async Task SendMessageFullMarksReadAndSendsTextOrButtons()
    {
        var web = await Page();
        // Chat 200 has two unread messages from Fill, and sending is expected to leave its unread
        // count at 0. The message records fromMe under __x_id.
        Assert.True(await WPPHelper.SendMessageFull(web, "200", 0, "Hello"));
        var message = await LastMessage(web, "200");
        Assert.Equal("Hello", (string)message["body"]);
        Assert.True((bool)message["__x_id"]["fromMe"]);
        Assert.Equal("0", await web.ExecuteScriptAsync("Account.chat('200').unread"));

        await WPPHelper.SendMessageFull(web, "300", 0, "Pick", new List<ButtonHolderModel> { Holder() });
        message = await LastMessage(web, "300");
        Assert.Equal("Pick", (string)message["body"]);
        AssertButtons(message);
    }

    [Fact]
    public async Task SendMessageFullGroupTagsQuotesOrSendsButtons()
    {
        var web = await Page();
        // "@everyone" is cut from the body, leaving " meeting" with its leading space. Every
        // participant except 100 goes into mentionedJidList.
        await WPPHelper.SendMessageFullGroup(web, "G1@g.us", 0, "@everyone meeting");
        var message = await LastMessage(web, "G1@g.us");
        Assert.Equal(" meeting", (string)message["body"]);
        Assert.Equal(new[] { "200@c.us", "300@c.us" }, message["mentionedJidList"].ToObject<string[]>());

        // The fifth argument is a message id, and it comes back as the reply's quotedMsgId.
        await WPPHelper.SendMessageFullGroup(web, "G1@g.us", 0, "noted", (string)message["id"]);
        var reply = await LastMessage(web, "G1@g.us");
        Assert.Equal("noted", (string)reply["body"]);
        Assert.Equal((string)message["id"], (string)reply["quotedMsgId"]);

        // The quote is null and a button holder is passed. The text has no "@everyone", so the
        // mention list is empty.
        await WPPHelper.SendMessageFullGroup(web, "G1@g.us", 0, "Pick", null, Holder());
        message = await LastMessage(web, "G1@g.us");
        AssertButtons(message);
        Assert.Empty(message["mentionedJidList"]);
    }

    [Fact]
    public async Task SendDirectMessageSendsToTheNumber()
    {
        var web = await Page();
        // SendDirectMessage is not awaited, and the read that follows expects the message to be
        // there already.
        WPPHelper.SendDirectMessage(web, "300", "Hey Bob");
        Assert.Equal("Hey Bob", (string)(await LastMessage(web, "300"))["body"]);
    }

    [Fact]
    public async Task SendAttachmentsyncSendsTheFile()
    {
        var web = await Page();
        // SendAttachmentsync takes the file name before the caption, and the content string is
        // stored unchanged as the body.
        Assert.True(await WPPHelper.SendAttachmentsync(web, "300", "QUJD", "a.pdf", "Invoice"));
        var message = await LastMessage(web, "300");
        Assert.Equal("QUJD", (string)message["body"]);
        Assert.Equal("a.pdf", (string)message["filename"]);
        Assert.Equal("Invoice", (string)message["caption"]);
    }

    [Fact]
    public async Task SendVideoAsyncSendsTheFileWithOrWithoutButtons()
    {
        var web = await Page();
        // SendVideoAsync takes the caption before the file name, the reverse of
        // SendAttachmentsync.
        Assert.True(await WPPHelper.SendVideoAsync(web, "300", "QUJD", "Clip", "a.mp4"));
        var message = await LastMessage(web, "300");
        Assert.Equal("a.mp4", (string)message["filename"]);
        Assert.Equal("Clip", (string)message["caption"]);

        await WPPHelper.SendVideoAsync(web, "300", "QUJD", "Clip", "b.mp4", Holder());
        message = await LastMessage(web, "300");
        Assert.Equal("b.mp4", (string)message["filename"]);
        AssertButtons(message);
    }

    [Fact]
    public async Task SendVideoAsyncGroupTagsEveryone()
    {
        var web = await Page();
        // As with text, "@everyone" is cut from the caption and the two other participants are
        // mentioned. Buttons can go along with it.
        Assert.True(await WPPHelper.SendVideoAsyncGroup(web, "G1@g.us", "QUJD", "@everyone Clip", "a.mp4", Holder()));
        var message = await LastMessage(web, "G1@g.us");
        Assert.Equal(" Clip", (string)message["caption"]);
        Assert.Equal(2, message["mentionedJidList"].Count());
        AssertButtons(message);
    }

    [Fact]
    public async Task SendVideoAsyncToGroupSendsAVideoReply()
    {
        var web = await Page();
        // The last argument is the quoted message id. "M1" exists in no chat, yet the send is
        // expected to succeed.
        Assert.True(await WPPHelper.SendVideoAsyncToGroup(web, "G1@g.us", "QUJD", "Clip", "a.mp4", "M1"));
        var message = await LastMessage(web, "G1@g.us");
        Assert.Equal("video", (string)message["type"]);
        Assert.Equal("a.mp4", (string)message["filename"]);
        Assert.Equal("M1", (string)message["quotedMsgId"]);
    }

    [Fact]
    public async Task SendsendVCardContactMessageSendsTheContact()
    {
        var web = await Page();
        // The arguments are the target, the contact's number and the contact's name. The vcard id
        // comes back suffixed, and a group can be the target too.
        Assert.True(await WPPHelper.SendsendVCardContactMessage(web, "300", "200", "Ann"));
        var vcard = (await LastMessage(web, "300"))["vcard"];
        Assert.Equal("200@c.us", (string)vcard["id"]);
        Assert.Equal("Ann", (string)vcard["name"]);
        await WPPHelper.SendsendVCardContactMessage(web, "G1@g.us", "300", "Bob");
        Assert.Equal("vcard", (string)(await LastMessage(web, "G1@g.us"))["type"]);
    }

    [Fact]
    public async Task SendLocationMessageSendsCoordinates()
    {
        var web = await Page();
        // Latitude and longitude go in as strings and are read back as the numbers 12.5 and -3.
        Assert.True(await WPPHelper.SendLocationMessage(web, "G1@g.us", "12.5", "-3", "Shop", "1 Main St", "https://map.example"));
        var message = await LastMessage(web, "G1@g.us");
        Assert.Equal(12.5, (double)message["lat"]);
        Assert.Equal(-3, (double)message["lng"]);
        Assert.Equal("1 Main St", (string)message["address"]);
    }

    [Fact]
    public async Task SendListMessageSendsSectionsToNumberOrGroup()
    {
        var web = await Page();
        var list = new ListMessageModel
        {
            buttonText = "Menu",
            description = "Pick one",
            sections = new List<ListSection> { new ListSection { title = "Food", rows = new List<ListRow> { new ListRow { rowId = "r1", title = "Bread", description = "Fresh" } } } }
        };
        // The page keeps the model's own property names, so buttonText, description and rowId read
        // straight back.
        Assert.True(await WPPHelper.SendListMessage(web, "300", list));
        var message = await LastMessage(web, "300");
        Assert.Equal("Menu", (string)message["buttonText"]);
        Assert.Equal("r1", (string)message["sections"][0]["rows"][0]["rowId"]);
        Assert.True(await WPPHelper.SendListMessageToGroup(web, "G1@g.us", list));
        Assert.Equal("Pick one", (string)(await LastMessage(web, "G1@g.us"))["description"]);
    }

    [Fact]
    public async Task DeleteMessageRevokesIt()
    {
        var web = await Page();
        var message = await LastMessage(web, "200");
        // Unlike most calls here, the chat is given with its suffix. The newest message, the
        // second one received from 200, is expected to turn into type "revoked" with its body
        // removed.
        Assert.True(await WPPHelper.deleteMessage(web, "200@c.us", (string)message["id"]));
        message = await LastMessage(web, "200");
        Assert.Equal("revoked", (string)message["type"]);
        Assert.Null(message["body"]);
    }

    [Fact]
    public async Task MarkIsReadClearsUnreadForNumberOrGroup()
    {
        var web = await Page();
        // Setting the group's unread count to 4 gives markIsReadGroup something to clear. [0,0]
        // lists both chats in their open order.
        await web.ExecuteScriptAsync("Account.chat('G1@g.us').unread = 4");
        Assert.True(await WPPHelper.markIsRead(web, "200"));
        Assert.True(await WPPHelper.markIsReadGroup(web, "G1@g.us"));
        Assert.Equal("[0,0]", await web.ExecuteScriptAsync("Account.chats.map(function (c) { return c.unread; })"));
    }

    [Fact]
    public async Task MarkIsComposingGroupComposesForTheInterval()
    {
        var web = await Page();
        double before = await Read<double>(web, "Date.now()");
        // The interval is in milliseconds. composingUntil must be at least the start time plus 300
        // and at most the time read after the call, so the call only returns once the interval has
        // passed.
        Assert.True(await WPPHelper.markIsComposingGroup(web, "G1@g.us", 300));
        double until = await Read<double>(web, "Account.chat('G1@g.us').composingUntil");
        Assert.InRange(until, before + 300, await Read<double>(web, "Date.now()"));
    }

    [Fact]
    public async Task OpenChatBottomIsReportedAndReadBack()
    {
        var web = await Page();
        var posted = new List<string>();
        web.WebMessageReceived += (sender, e) => posted.Add(e.WebMessageAsJson);
        // Reading Handle creates the control's window handle before the helper registers its
        // callback.
        _ = web.Handle;
        WPPHelper.onChatOpen(web);

        Assert.True(await WPPHelper.openChatBottom(web, "300@c.us"));
        // The stub raises WebMessageReceived once the posting script returns, so exactly one
        // message is here by the time the await completes.
        Assert.Equal(new[] { "{\"type\":\"chatopen\"}" }, posted);
        // The active chat number comes back bare. With a group open it is the empty string, not
        // null.
        Assert.Equal("300", await WPPHelper.getActiveChatNumber(web));
        await web.ExecuteScriptAsync("WPP.chat.openChatBottom('G1@g.us')");
        Assert.Equal("", await WPPHelper.getActiveChatNumber(web));
    }

    [Fact]
    public async Task OnNewMessageForwardsOnlyIncomingMessages()
    {
        var web = await Page();
        var posted = new List<string>();
        web.WebMessageReceived += (sender, e) => posted.Add(e.WebMessageAsJson);
        _ = web.Handle;
        WPPHelper.onNewMessage(web);

        // Only the incoming "ping" is forwarded. The outgoing "pong" is not posted, so a single
        // message is expected.
        await web.ExecuteScriptAsync("Account.receive('300', 'ping')");
        await WPPHelper.SendMessageFull(web, "300", 0, "pong");
        var message = JObject.Parse(Assert.Single(posted));
        Assert.Equal("ping", (string)message["body"]);
        Assert.Equal("300@c.us", (string)message["__x_id"]["remote"]);
    }

    [Fact]
    public async Task OpenAllchatOpensEachNumber()
    {
        var web = await Page();
        _ = web.Handle;
        // Bare and suffixed numbers are mixed, and oochatread records both as suffixed. 400 is not
        // a user, yet it still ends up with a chat.
        Assert.True(await WPPHelper.openAllchat(web, new List<string> { "300", "400@c.us" }));
        Assert.Equal("[\"300@c.us\",\"400@c.us\"]", await web.ExecuteScriptAsync("window.oochatread"));
        Assert.True(await WPPHelper.findChatLongSync(web, "400"));
    }
}
