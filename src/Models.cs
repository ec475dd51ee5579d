/*
 * The models that WPPHelper passes in and reads back. Those in Models are read back from the
 * page's JSON, so their member names are the names the page pushes; those in WASender.Models are
 * built by the host, and ListMessageModel is serialized as it stands into WPP.chat.sendListMessage.
 */
using System.Collections.Generic;
using WASender.enums;

namespace Models
{
    public class WAPI_ContactModel
    {
        public string number { get; set; }
        public string name { get; set; }
    }

    public class WAPI_GroupModel
    {
        public string GroupId { get; set; }
        public string GroupName { get; set; }
    }

    public class GroupsDetailsModel
    {
        public string GroupId { get; set; }
        public string GroupName { get; set; }
        public int ParticipantsCount { get; set; }
    }

    /// <summary>
    /// Persentage is an int, so it holds only a whole number. For the test group, TotalMembers is
    /// expected to be 2 and SpamMembers 1, which is read back as 50.
    /// </summary>
    public class SpamPersentageModel
    {
        public string GroupId { get; set; }
        public int TotalMembers { get; set; }
        public int SpamMembers { get; set; }
        public int Persentage { get; set; }
    }

    public class LableModel
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class BusinessProfileModel
    {
        public string description { get; set; }
        public string email { get; set; }
        public string website { get; set; }
        public string address { get; set; }
    }
}

namespace WASender.enums
{
    public enum ButtonTypeEnum
    {
        ReplyButton,
        UrlButton,
        CallButton
    }
}

namespace WASender.Models
{
    /// <summary>
    /// The tests fill only the field that buttonTypeEnum calls for: url for UrlButton, phoneNumber
    /// for CallButton, and neither for ReplyButton. Every kind of button has text set.
    /// </summary>
    public class ButtonsModel
    {
        public string text { get; set; }
        public string url { get; set; }
        public string phoneNumber { get; set; }
        public ButtonTypeEnum buttonTypeEnum { get; set; }
    }

    public class ButtonHolderModel
    {
        public string title { get; set; }
        public string footer { get; set; }
        public List<ButtonsModel> buttons { get; set; }
    }

    public class ContactModel
    {
        public string number { get; set; }
    }

    /// <summary>
    /// validateNumber3 returns one of these per ContactModel, in input order. Its id holds the
    /// number exactly as it was passed, such as "200" with no suffix.
    /// </summary>
    public class NumberFilterFReturnModel
    {
        public string id { get; set; }
        public bool numberExists { get; set; }
    }

    public class ListMessageModel
    {
        public string buttonText { get; set; }
        public string description { get; set; }
        public List<ListSection> sections { get; set; }
    }

    public class ListSection
    {
        public string title { get; set; }
        public List<ListRow> rows { get; set; }
    }

    public class ListRow
    {
        public string rowId { get; set; }
        public string title { get; set; }
        public string description { get; set; }
    }
}
