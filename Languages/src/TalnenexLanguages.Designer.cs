namespace Languages {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class TalnenexLanguages {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TalnenexLanguages() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Languages.TalnenexLanguages", typeof(TalnenexLanguages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AbandonPuzzle {
            get {
                return ResourceManager.GetString("AbandonPuzzle", resourceCulture);
            }
        }
        
        public static string AbandonSend {
            get {
                return ResourceManager.GetString("AbandonSend", resourceCulture);
            }
        }
        
        public static string About {
            get {
                return ResourceManager.GetString("About", resourceCulture);
            }
        }
        
        public static string Account {
            get {
                return ResourceManager.GetString("Account", resourceCulture);
            }
        }
        
        public static string AccountAbnormalInputTip {
            get {
                return ResourceManager.GetString("AccountAbnormalInputTip", resourceCulture);
            }
        }
        
        public static string AccountManage {
            get {
                return ResourceManager.GetString("AccountManage", resourceCulture);
            }
        }
        
        public static string Actived {
            get {
                return ResourceManager.GetString("Actived", resourceCulture);
            }
        }
        
        public static string AddAccount {
            get {
                return ResourceManager.GetString("AddAccount", resourceCulture);
            }
        }
        
        public static string AddFollow {
            get {
                return ResourceManager.GetString("AddFollow", resourceCulture);
            }
        }
        
        public static string AddGroup {
            get {
                return ResourceManager.GetString("AddGroup", resourceCulture);
            }
        }
        
        public static string AddGroupMember {
            get {
                return ResourceManager.GetString("AddGroupMember", resourceCulture);
            }
        }
        
        public static string AddPersonalInfo {
            get {
                return ResourceManager.GetString("AddPersonalInfo", resourceCulture);
            }
        }
        
        public static string Addressbook {
            get {
                return ResourceManager.GetString("Addressbook", resourceCulture);
            }
        }
        
        public static string AddressBookCanHelp {
            get {
                return ResourceManager.GetString("AddressBookCanHelp", resourceCulture);
            }
        }
        
        public static string AddressbookFirstUserAlert {
            get {
                return ResourceManager.GetString("AddressbookFirstUserAlert", resourceCulture);
            }
        }
        
        public static string AddressbookFirstUserCaption {
            get {
                return ResourceManager.GetString("AddressbookFirstUserCaption", resourceCulture);
            }
        }
        
        public static string AddressbookUploadTip {
            get {
                return ResourceManager.GetString("AddressbookUploadTip", resourceCulture);
            }
        }
        
        public static string AdvancedDark {
            get {
                return ResourceManager.GetString("AdvancedDark", resourceCulture);
            }
        }
        
        public static string AffectAfterReset {
            get {
                return ResourceManager.GetString("AffectAfterReset", resourceCulture);
            }
        }
        
        public static string Ago {
            get {
                return ResourceManager.GetString("Ago", resourceCulture);
            }
        }
        
        public static string AlertNewMessage {
            get {
                return ResourceManager.GetString("AlertNewMessage", resourceCulture);
            }
        }
        
        public static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        public static string AllComments {
            get {
                return ResourceManager.GetString("AllComments", resourceCulture);
            }
        }
        
        public static string AllGroup {
            get {
                return ResourceManager.GetString("AllGroup", resourceCulture);
            }
        }
        
        public static string AllowRunUnderLock {
            get {
                return ResourceManager.GetString("AllowRunUnderLock", resourceCulture);
            }
        }
        
        public static string AppsRecommend {
            get {
                return ResourceManager.GetString("AppsRecommend", resourceCulture);
            }
        }
        
        public static string AppTitle {
            get {
                return ResourceManager.GetString("AppTitle", resourceCulture);
            }
        }
        
        public static string AreaChooseTip {
            get {
                return ResourceManager.GetString("AreaChooseTip", resourceCulture);
            }
        }
        
        public static string At {
            get {
                return ResourceManager.GetString("At", resourceCulture);
            }
        }
        
        public static string AtHer {
            get {
                return ResourceManager.GetString("AtHer", resourceCulture);
            }
        }
        
        public static string AtHim {
            get {
                return ResourceManager.GetString("AtHim", resourceCulture);
            }
        }
        
        public static string AtMe {
            get {
                return ResourceManager.GetString("AtMe", resourceCulture);
            }
        }
        
        public static string AtOthers {
            get {
                return ResourceManager.GetString("AtOthers", resourceCulture);
            }
        }
        
        public static string AttachLocation {
            get {
                return ResourceManager.GetString("AttachLocation", resourceCulture);
            }
        }
        
        public static string AttachPic {
            get {
                return ResourceManager.GetString("AttachPic", resourceCulture);
            }
        }
        
        public static string AudioPlayingTip {
            get {
                return ResourceManager.GetString("AudioPlayingTip", resourceCulture);
            }
        }
        
        public static string AutoLang {
            get {
                return ResourceManager.GetString("AutoLang", resourceCulture);
            }
        }
        
        public static string AutoLog {
            get {
                return ResourceManager.GetString("AutoLog", resourceCulture);
            }
        }
        
        public static string AutoRefresh {
            get {
                return ResourceManager.GetString("AutoRefresh", resourceCulture);
            }
        }
        
        public static string AutoRefreshAfterStartup {
            get {
                return ResourceManager.GetString("AutoRefreshAfterStartup", resourceCulture);
            }
        }
        
        public static string AutoRotateDescription {
            get {
                return ResourceManager.GetString("AutoRotateDescription", resourceCulture);
            }
        }
        
        public static string BackToChoose {
            get {
                return ResourceManager.GetString("BackToChoose", resourceCulture);
            }
        }
        
        public static string BackToIndexPage {
            get {
                return ResourceManager.GetString("BackToIndexPage", resourceCulture);
            }
        }
        
        public static string Big {
            get {
                return ResourceManager.GetString("Big", resourceCulture);
            }
        }
        
        public static string BindMobileAlertCaption {
            get {
                return ResourceManager.GetString("BindMobileAlertCaption", resourceCulture);
            }
        }
        
        public static string Black {
            get {
                return ResourceManager.GetString("Black", resourceCulture);
            }
        }
        
        public static string Blacklist {
            get {
                return ResourceManager.GetString("Blacklist", resourceCulture);
            }
        }
        
        public static string Blog {
            get {
                return ResourceManager.GetString("Blog", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CancelCollectSuccess {
            get {
                return ResourceManager.GetString("CancelCollectSuccess", resourceCulture);
            }
        }
        
        public static string CancelFavorite {
            get {
                return ResourceManager.GetString("CancelFavorite", resourceCulture);
            }
        }
        
        public static string CancelFollow {
            get {
                return ResourceManager.GetString("CancelFollow", resourceCulture);
            }
        }
        
        public static string CancelFollowSuccess {
            get {
                return ResourceManager.GetString("CancelFollowSuccess", resourceCulture);
            }
        }
        
        public static string Change {
            get {
                return ResourceManager.GetString("Change", resourceCulture);
            }
        }
        
        public static string CheckUpdate {
            get {
                return ResourceManager.GetString("CheckUpdate", resourceCulture);
            }
        }
        
        public static string ChooseCategory {
            get {
                return ResourceManager.GetString("ChooseCategory", resourceCulture);
            }
        }
        
        public static string ChooseItem {
            get {
                return ResourceManager.GetString("ChooseItem", resourceCulture);
            }
        }
        
        public static string ClassicMode {
            get {
                return ResourceManager.GetString("ClassicMode", resourceCulture);
            }
        }
        
        public static string ClearCache {
            get {
                return ResourceManager.GetString("ClearCache", resourceCulture);
            }
        }
        
        public static string ClearCacheTip {
            get {
                return ResourceManager.GetString("ClearCacheTip", resourceCulture);
            }
        }
        
        public static string ClearContent {
            get {
                return ResourceManager.GetString("ClearContent", resourceCulture);
            }
        }
        
        public static string ClearFailed {
            get {
                return ResourceManager.GetString("ClearFailed", resourceCulture);
            }
        }
        
        public static string ClearImage {
            get {
                return ResourceManager.GetString("ClearImage", resourceCulture);
            }
        }
        
        public static string ClearLog {
            get {
                return ResourceManager.GetString("ClearLog", resourceCulture);
            }
        }
        
        public static string ClearSucess {
            get {
                return ResourceManager.GetString("ClearSucess", resourceCulture);
            }
        }
        
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        public static string Closed {
            get {
                return ResourceManager.GetString("Closed", resourceCulture);
            }
        }
        
        public static string CloseMaphybrid {
            get {
                return ResourceManager.GetString("CloseMaphybrid", resourceCulture);
            }
        }
        
        public static string Coffee {
            get {
                return ResourceManager.GetString("Coffee", resourceCulture);
            }
        }
        
        public static string CollectDone {
            get {
                return ResourceManager.GetString("CollectDone", resourceCulture);
            }
        }
        
        public static string Collection {
            get {
                return ResourceManager.GetString("Collection", resourceCulture);
            }
        }
        
        public static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        public static string CommentOriginTalnenex {
            get {
                return ResourceManager.GetString("CommentOriginTalnenex", resourceCulture);
            }
        }
        
        public static string Comments {
            get {
                return ResourceManager.GetString("Comments", resourceCulture);
            }
        }
        
        public static string CommentsByMe {
            get {
                return ResourceManager.GetString("CommentsByMe", resourceCulture);
            }
        }
        
        public static string CommentSimultaneously {
            get {
                return ResourceManager.GetString("CommentSimultaneously", resourceCulture);
            }
        }
        
        public static string CommentsToMe {
            get {
                return ResourceManager.GetString("CommentsToMe", resourceCulture);
            }
        }
        
        public static string CommentSuccess {
            get {
                return ResourceManager.GetString("CommentSuccess", resourceCulture);
            }
        }
        
        public static string CommentToOriginSimultaneously {
            get {
                return ResourceManager.GetString("CommentToOriginSimultaneously", resourceCulture);
            }
        }
        
        public static string CommentTalnenex {
            get {
                return ResourceManager.GetString("CommentTalnenex", resourceCulture);
            }
        }
        
        public static string Commit {
            get {
                return ResourceManager.GetString("Commit", resourceCulture);
            }
        }
        
        public static string CommonContact {
            get {
                return ResourceManager.GetString("CommonContact", resourceCulture);
            }
        }
        
        public static string CompressFailed {
            get {
                return ResourceManager.GetString("CompressFailed", resourceCulture);
            }
        }
        
        public static string Confirm {
            get {
                return ResourceManager.GetString("Confirm", resourceCulture);
            }
        }
        
        public static string ContactsList {
            get {
                return ResourceManager.GetString("ContactsList", resourceCulture);
            }
        }
        
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        public static string CopyRight {
            get {
                return ResourceManager.GetString("CopyRight", resourceCulture);
            }
        }
        
        public static string CopyRightJalvabex {
            get {
                return ResourceManager.GetString("CopyRightJalvabex", resourceCulture);
            }
        }
        
        public static string CopySuccess {
            get {
                return ResourceManager.GetString("CopySuccess", resourceCulture);
            }
        }
        
        public static string CreateGroup {
            get {
                return ResourceManager.GetString("CreateGroup", resourceCulture);
            }
        }
        
        public static string CurrentLocation {
            get {
                return ResourceManager.GetString("CurrentLocation", resourceCulture);
            }
        }
        
        public static string CurrentTime {
            get {
                return ResourceManager.GetString("CurrentTime", resourceCulture);
            }
        }
        
        public static string DataUnit {
            get {
                return ResourceManager.GetString("DataUnit", resourceCulture);
            }
        }
        
        public static string Day {
            get {
                return ResourceManager.GetString("Day", resourceCulture);
            }
        }
        
        public static string Days {
            get {
                return ResourceManager.GetString("Days", resourceCulture);
            }
        }
        
        public static string DaytimeMode {
            get {
                return ResourceManager.GetString("DaytimeMode", resourceCulture);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        public static string DeleteAccount {
            get {
                return ResourceManager.GetString("DeleteAccount", resourceCulture);
            }
        }
        
        public static string DeleteAll {
            get {
                return ResourceManager.GetString("DeleteAll", resourceCulture);
            }
        }
        
        public static string DeleteConfirm {
            get {
                return ResourceManager.GetString("DeleteConfirm", resourceCulture);
            }
        }
        
        public static string DeleteConfirmMsg {
            get {
                return ResourceManager.GetString("DeleteConfirmMsg", resourceCulture);
            }
        }
        
        public static string DeleteDirectMessage {
            get {
                return ResourceManager.GetString("DeleteDirectMessage", resourceCulture);
            }
        }
        
        public static string DeleteDraft {
            get {
                return ResourceManager.GetString("DeleteDraft", resourceCulture);
            }
        }
        
        public static string DeleteFailed {
            get {
                return ResourceManager.GetString("DeleteFailed", resourceCulture);
            }
        }
        
        public static string DeleteLocation {
            get {
                return ResourceManager.GetString("DeleteLocation", resourceCulture);
            }
        }
        
        public static string DeleteSuccess {
            get {
                return ResourceManager.GetString("DeleteSuccess", resourceCulture);
            }
        }
        
        public static string DelTalnenex {
            get {
                return ResourceManager.GetString("DelTalnenex", resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string DescriptionError {
            get {
                return ResourceManager.GetString("DescriptionError", resourceCulture);
            }
        }
        
        public static string DetectPushService {
            get {
                return ResourceManager.GetString("DetectPushService", resourceCulture);
            }
        }
        
        public static string DirectMessagePush {
            get {
                return ResourceManager.GetString("DirectMessagePush", resourceCulture);
            }
        }
        
        public static string DirectMessagePushDescription {
            get {
                return ResourceManager.GetString("DirectMessagePushDescription", resourceCulture);
            }
        }
        
        public static string DirectMessageSetting {
            get {
                return ResourceManager.GetString("DirectMessageSetting", resourceCulture);
            }
        }
        
        public static string DirectMessageSubTitle {
            get {
                return ResourceManager.GetString("DirectMessageSubTitle", resourceCulture);
            }
        }
        
        public static string DirectMessageTitle {
            get {
                return ResourceManager.GetString("DirectMessageTitle", resourceCulture);
            }
        }
        
        public static string DisplayLang {
            get {
                return ResourceManager.GetString("DisplayLang", resourceCulture);
            }
        }
        
        public static string DisplayPassword {
            get {
                return ResourceManager.GetString("DisplayPassword", resourceCulture);
            }
        }
        
        public static string DownloadContactAlert {
            get {
                return ResourceManager.GetString("DownloadContactAlert", resourceCulture);
            }
        }
        
        public static string DownloadImageFailed {
            get {
                return ResourceManager.GetString("DownloadImageFailed", resourceCulture);
            }
        }
        
        public static string DownLoadingImage {
            get {
                return ResourceManager.GetString("DownLoadingImage", resourceCulture);
            }
        }
        
        public static string Draft {
            get {
                return ResourceManager.GetString("Draft", resourceCulture);
            }
        }
        
        public static string Drafts {
            get {
                return ResourceManager.GetString("Drafts", resourceCulture);
            }
        }
        
        public static string DropBlackList {
            get {
                return ResourceManager.GetString("DropBlackList", resourceCulture);
            }
        }
        
        public static string DropBlackListConfirm {
            get {
                return ResourceManager.GetString("DropBlackListConfirm", resourceCulture);
            }
        }
        
        public static string DropBlackListConfirmContent {
            get {
                return ResourceManager.GetString("DropBlackListConfirmContent", resourceCulture);
            }
        }
        
        public static string DropBlackListSucceed {
            get {
                return ResourceManager.GetString("DropBlackListSucceed", resourceCulture);
            }
        }
        
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        public static string EditGroup {
            get {
                return ResourceManager.GetString("EditGroup", resourceCulture);
            }
        }
        
        public static string EditGroupTitle {
            get {
                return ResourceManager.GetString("EditGroupTitle", resourceCulture);
            }
        }
        
        public static string EditHead {
            get {
                return ResourceManager.GetString("EditHead", resourceCulture);
            }
        }
        
        public static string EditNicknameTips {
            get {
                return ResourceManager.GetString("EditNicknameTips", resourceCulture);
            }
        }
        
        public static string EditRemark {
            get {
                return ResourceManager.GetString("EditRemark", resourceCulture);
            }
        }
        
        public static string EditRemarkSuccess {
            get {
                return ResourceManager.GetString("EditRemarkSuccess", resourceCulture);
            }
        }
        
        public static string EmailLog {
            get {
                return ResourceManager.GetString("EmailLog", resourceCulture);
            }
        }
        
        public static string EmailLogTopic {
            get {
                return ResourceManager.GetString("EmailLogTopic", resourceCulture);
            }
        }
        
        public static string EmailShare {
            get {
                return ResourceManager.GetString("EmailShare", resourceCulture);
            }
        }
        
        public static string Emotion {
            get {
                return ResourceManager.GetString("Emotion", resourceCulture);
            }
        }
        
        public static string English {
            get {
                return ResourceManager.GetString("English", resourceCulture);
            }
        }
        
        public static string Enter {
            get {
                return ResourceManager.GetString("Enter", resourceCulture);
            }
        }
        
        public static string EnterFullScreen {
            get {
                return ResourceManager.GetString("EnterFullScreen", resourceCulture);
            }
        }
        
        public static string EnterKeyword {
            get {
                return ResourceManager.GetString("EnterKeyword", resourceCulture);
            }
        }
        
        public static string EnterMessage {
            get {
                return ResourceManager.GetString("EnterMessage", resourceCulture);
            }
        }
        
        public static string Errcode0 {
            get {
                return ResourceManager.GetString("Errcode0", resourceCulture);
            }
        }
        
        public static string Errcode001 {
            get {
                return ResourceManager.GetString("Errcode001", resourceCulture);
            }
        }
        
        public static string Errcode0011 {
            get {
                return ResourceManager.GetString("Errcode0011", resourceCulture);
            }
        }
        
        public static string Errcode005 {
            get {
                return ResourceManager.GetString("Errcode005", resourceCulture);
            }
        }
        
        public static string Errcode007 {
            get {
                return ResourceManager.GetString("Errcode007", resourceCulture);
            }
        }
        
        public static string Errcode009 {
            get {
                return ResourceManager.GetString("Errcode009", resourceCulture);
            }
        }
        
        public static string ExceedPinNumberTip {
            get {
                return ResourceManager.GetString("ExceedPinNumberTip", resourceCulture);
            }
        }
        
        public static string ExitConfirm {
            get {
                return ResourceManager.GetString("ExitConfirm", resourceCulture);
            }
        }
        
        public static string Favorite {
            get {
                return ResourceManager.GetString("Favorite", resourceCulture);
            }
        }
        
        public static string Female {
            get {
                return ResourceManager.GetString("Female", resourceCulture);
            }
        }
        
        public static string FillProfile {
            get {
                return ResourceManager.GetString("FillProfile", resourceCulture);
            }
        }
        
        public static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }
        
        public static string FL_Autumn {
            get {
                return ResourceManager.GetString("FL_Autumn", resourceCulture);
            }
        }
        
        public static string FL_BlackWhite {
            get {
                return ResourceManager.GetString("FL_BlackWhite", resourceCulture);
            }
        }
        
        public static string FL_Film {
            get {
                return ResourceManager.GetString("FL_Film", resourceCulture);
            }
        }
        
        public static string FL_Fog {
            get {
                return ResourceManager.GetString("FL_Fog", resourceCulture);
            }
        }
        
        public static string FL_Indigo {
            get {
                return ResourceManager.GetString("FL_Indigo", resourceCulture);
            }
        }
        
        public static string FL_Lomo {
            get {
                return ResourceManager.GetString("FL_Lomo", resourceCulture);
            }
        }
        
        public static string FL_OldPhoto {
            get {
                return ResourceManager.GetString("FL_OldPhoto", resourceCulture);
            }
        }
        
        public static string FL_Original {
            get {
                return ResourceManager.GetString("FL_Original", resourceCulture);
            }
        }
        
        public static string FL_ReversalFilm {
            get {
                return ResourceManager.GetString("FL_ReversalFilm", resourceCulture);
            }
        }
        
        public static string FL_Sharpen {
            get {
                return ResourceManager.GetString("FL_Sharpen", resourceCulture);
            }
        }
        
        public static string FL_TiltShift {
            get {
                return ResourceManager.GetString("FL_TiltShift", resourceCulture);
            }
        }
        
        public static string Followers {
            get {
                return ResourceManager.GetString("Followers", resourceCulture);
            }
        }
        
        public static string FollowingEach {
            get {
                return ResourceManager.GetString("FollowingEach", resourceCulture);
            }
        }
        
        public static string Follows {
            get {
                return ResourceManager.GetString("Follows", resourceCulture);
            }
        }
        
        public static string FollowSuccess {
            get {
                return ResourceManager.GetString("FollowSuccess", resourceCulture);
            }
        }
        
        public static string FontSize {
            get {
                return ResourceManager.GetString("FontSize", resourceCulture);
            }
        }
        
        public static string Frame {
            get {
                return ResourceManager.GetString("Frame", resourceCulture);
            }
        }
        
        public static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        public static string FullScreen {
            get {
                return ResourceManager.GetString("FullScreen", resourceCulture);
            }
        }
        
        public static string FunctionUselessConnectPc {
            get {
                return ResourceManager.GetString("FunctionUselessConnectPc", resourceCulture);
            }
        }
        
        public static string Gallery {
            get {
                return ResourceManager.GetString("Gallery", resourceCulture);
            }
        }
        
        public static string Gender {
            get {
                return ResourceManager.GetString("Gender", resourceCulture);
            }
        }
        
        public static string GeneralContact {
            get {
                return ResourceManager.GetString("GeneralContact", resourceCulture);
            }
        }
        
        public static string GetDataAccount {
            get {
                return ResourceManager.GetString("GetDataAccount", resourceCulture);
            }
        }
        
        public static string GetGpsFailed {
            get {
                return ResourceManager.GetString("GetGpsFailed", resourceCulture);
            }
        }
        
        public static string GoBack {
            get {
                return ResourceManager.GetString("GoBack", resourceCulture);
            }
        }
        
        public static string GoFoward {
            get {
                return ResourceManager.GetString("GoFoward", resourceCulture);
            }
        }
        
        public static string GrassGreen {
            get {
                return ResourceManager.GetString("GrassGreen", resourceCulture);
            }
        }
        
        public static string GroupExceedTip {
            get {
                return ResourceManager.GetString("GroupExceedTip", resourceCulture);
            }
        }
        
        public static string GroupMember {
            get {
                return ResourceManager.GetString("GroupMember", resourceCulture);
            }
        }
        
        public static string GroupName {
            get {
                return ResourceManager.GetString("GroupName", resourceCulture);
            }
        }
        
        public static string GroupNameExceedTip {
            get {
                return ResourceManager.GetString("GroupNameExceedTip", resourceCulture);
            }
        }
        
        public static string GroupNameExists {
            get {
                return ResourceManager.GetString("GroupNameExists", resourceCulture);
            }
        }
        
        public static string GuideResult {
            get {
                return ResourceManager.GetString("GuideResult", resourceCulture);
            }
        }
        
        public static string GuideResultTip {
            get {
                return ResourceManager.GetString("GuideResultTip", resourceCulture);
            }
        }
        
        public static string GuideWeclome {
            get {
                return ResourceManager.GetString("GuideWeclome", resourceCulture);
            }
        }
        
        public static string GuideWeclomeTip {
            get {
                return ResourceManager.GetString("GuideWeclomeTip", resourceCulture);
            }
        }
        
        public static string HasFollowing {
            get {
                return ResourceManager.GetString("HasFollowing", resourceCulture);
            }
        }
        
        public static string HasNotFollowing {
            get {
                return ResourceManager.GetString("HasNotFollowing", resourceCulture);
            }
        }
        
        public static string HaveNoContactUser {
            get {
                return ResourceManager.GetString("HaveNoContactUser", resourceCulture);
            }
        }
        
        public static string HaveNoMentionComment {
            get {
                return ResourceManager.GetString("HaveNoMentionComment", resourceCulture);
            }
        }
        
        public static string HaveNoMentionTalnenex {
            get {
                return ResourceManager.GetString("HaveNoMentionTalnenex", resourceCulture);
            }
        }
        
        public static string HaveNoNotice {
            get {
                return ResourceManager.GetString("HaveNoNotice", resourceCulture);
            }
        }
        
        public static string HaveNoReceivedComment {
            get {
                return ResourceManager.GetString("HaveNoReceivedComment", resourceCulture);
            }
        }
        
        public static string HaveNoRepost {
            get {
                return ResourceManager.GetString("HaveNoRepost", resourceCulture);
            }
        }
        
        public static string HaveNoSendComment {
            get {
                return ResourceManager.GetString("HaveNoSendComment", resourceCulture);
            }
        }
        
        public static string Her {
            get {
                return ResourceManager.GetString("Her", resourceCulture);
            }
        }
        
        public static string HerIntro {
            get {
                return ResourceManager.GetString("HerIntro", resourceCulture);
            }
        }
        
        public static string HidePosition {
            get {
                return ResourceManager.GetString("HidePosition", resourceCulture);
            }
        }
        
        public static string HidePositionPrompt {
            get {
                return ResourceManager.GetString("HidePositionPrompt", resourceCulture);
            }
        }
        
        public static string HidePositionSucceed {
            get {
                return ResourceManager.GetString("HidePositionSucceed", resourceCulture);
            }
        }
        
        public static string High {
            get {
                return ResourceManager.GetString("High", resourceCulture);
            }
        }
        
        public static string Him {
            get {
                return ResourceManager.GetString("Him", resourceCulture);
            }
        }
        
        public static string HisIntro {
            get {
                return ResourceManager.GetString("HisIntro", resourceCulture);
            }
        }
        
        public static string HisTalnenex {
            get {
                return ResourceManager.GetString("HisTalnenex", resourceCulture);
            }
        }
        
        public static string HotComment {
            get {
                return ResourceManager.GetString("HotComment", resourceCulture);
            }
        }
        
        public static string HotGenera {
            get {
                return ResourceManager.GetString("HotGenera", resourceCulture);
            }
        }
        
        public static string HotTopic {
            get {
                return ResourceManager.GetString("HotTopic", resourceCulture);
            }
        }
        
        public static string HotTalnenex {
            get {
                return ResourceManager.GetString("HotTalnenex", resourceCulture);
            }
        }
        
        public static string IfSendBackLog {
            get {
                return ResourceManager.GetString("IfSendBackLog", resourceCulture);
            }
        }
        
        public static string IfSendBackLog2 {
            get {
                return ResourceManager.GetString("IfSendBackLog2", resourceCulture);
            }
        }
        
        public static string IfTurnOnLog {
            get {
                return ResourceManager.GetString("IfTurnOnLog", resourceCulture);
            }
        }
        
        public static string InputCodeError {
            get {
                return ResourceManager.GetString("InputCodeError", resourceCulture);
            }
        }
        
        public static string InputComment {
            get {
                return ResourceManager.GetString("InputComment", resourceCulture);
            }
        }
        
        public static string InputSearch {
            get {
                return ResourceManager.GetString("InputSearch", resourceCulture);
            }
        }
        
        public static string InsertCustomizedTopic {
            get {
                return ResourceManager.GetString("InsertCustomizedTopic", resourceCulture);
            }
        }
        
        public static string InsertPhoto {
            get {
                return ResourceManager.GetString("InsertPhoto", resourceCulture);
            }
        }
        
        public static string InsertTopic {
            get {
                return ResourceManager.GetString("InsertTopic", resourceCulture);
            }
        }
        
        public static string Introduction {
            get {
                return ResourceManager.GetString("Introduction", resourceCulture);
            }
        }
        
        public static string Invite {
            get {
                return ResourceManager.GetString("Invite", resourceCulture);
            }
        }
        
        public static string InviteFriends {
            get {
                return ResourceManager.GetString("InviteFriends", resourceCulture);
            }
        }
        
        public static string IsFirstPlayAudioTip {
            get {
                return ResourceManager.GetString("IsFirstPlayAudioTip", resourceCulture);
            }
        }
        
        public static string IsFollowOfficialAccount {
            get {
                return ResourceManager.GetString("IsFollowOfficialAccount", resourceCulture);
            }
        }
        
        public static string Keyboard {
            get {
                return ResourceManager.GetString("Keyboard", resourceCulture);
            }
        }
        
        public static string loading {
            get {
                return ResourceManager.GetString("loading", resourceCulture);
            }
        }
        
        public static string LoadPreDM {
            get {
                return ResourceManager.GetString("LoadPreDM", resourceCulture);
            }
        }
        
        public static string Location {
            get {
                return ResourceManager.GetString("Location", resourceCulture);
            }
        }
        
        public static string LocationNodata {
            get {
                return ResourceManager.GetString("LocationNodata", resourceCulture);
            }
        }
        
        public static string LocationTip {
            get {
                return ResourceManager.GetString("LocationTip", resourceCulture);
            }
        }
        
        public static string LoggedAccount {
            get {
                return ResourceManager.GetString("LoggedAccount", resourceCulture);
            }
        }
        
        public static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        public static string LoginCheckBox {
            get {
                return ResourceManager.GetString("LoginCheckBox", resourceCulture);
            }
        }
        
        public static string LoginInFail {
            get {
                return ResourceManager.GetString("LoginInFail", resourceCulture);
            }
        }
        
        public static string LoginNullAlert {
            get {
                return ResourceManager.GetString("LoginNullAlert", resourceCulture);
            }
        }
        
        public static string LoginTitle {
            get {
                return ResourceManager.GetString("LoginTitle", resourceCulture);
            }
        }
        
        public static string LogName {
            get {
                return ResourceManager.GetString("LogName", resourceCulture);
            }
        }
        
        public static string Look {
            get {
                return ResourceManager.GetString("Look", resourceCulture);
            }
        }
        
        public static string Low {
            get {
                return ResourceManager.GetString("Low", resourceCulture);
            }
        }
        
        public static string MainPage {
            get {
                return ResourceManager.GetString("MainPage", resourceCulture);
            }
        }
        
        public static string Male {
            get {
                return ResourceManager.GetString("Male", resourceCulture);
            }
        }
        
        public static string ManageAccount {
            get {
                return ResourceManager.GetString("ManageAccount", resourceCulture);
            }
        }
        
        public static string ManageFrendsAndGroups {
            get {
                return ResourceManager.GetString("ManageFrendsAndGroups", resourceCulture);
            }
        }
        
        public static string MapDownloadFailed {
            get {
                return ResourceManager.GetString("MapDownloadFailed", resourceCulture);
            }
        }
        
        public static string Me {
            get {
                return ResourceManager.GetString("Me", resourceCulture);
            }
        }
        
        public static string MentionComment {
            get {
                return ResourceManager.GetString("MentionComment", resourceCulture);
            }
        }
        
        public static string MentionTalnenex {
            get {
                return ResourceManager.GetString("MentionTalnenex", resourceCulture);
            }
        }
        
        public static string MesgReminder {
            get {
                return ResourceManager.GetString("MesgReminder", resourceCulture);
            }
        }
        
        public static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        
        public static string MessageAlert {
            get {
                return ResourceManager.GetString("MessageAlert", resourceCulture);
            }
        }
        
        public static string Meters {
            get {
                return ResourceManager.GetString("Meters", resourceCulture);
            }
        }
        
        public static string Middle {
            get {
                return ResourceManager.GetString("Middle", resourceCulture);
            }
        }
        
        public static string Minute {
            get {
                return ResourceManager.GetString("Minute", resourceCulture);
            }
        }
        
        public static string Minutes {
            get {
                return ResourceManager.GetString("Minutes", resourceCulture);
            }
        }
        
        public static string MobileBinding {
            get {
                return ResourceManager.GetString("MobileBinding", resourceCulture);
            }
        }
        
        public static string Month {
            get {
                return ResourceManager.GetString("Month", resourceCulture);
            }
        }
        
        public static string Months {
            get {
                return ResourceManager.GetString("Months", resourceCulture);
            }
        }
        
        public static string More {
            get {
                return ResourceManager.GetString("More", resourceCulture);
            }
        }
        
        public static string MoveAndZoom {
            get {
                return ResourceManager.GetString("MoveAndZoom", resourceCulture);
            }
        }
        
        public static string MsgAlert {
            get {
                return ResourceManager.GetString("MsgAlert", resourceCulture);
            }
        }
        
        public static string MyLocation {
            get {
                return ResourceManager.GetString("MyLocation", resourceCulture);
            }
        }
        
        public static string MyProfile {
            get {
                return ResourceManager.GetString("MyProfile", resourceCulture);
            }
        }
        
        public static string MyTopic {
            get {
                return ResourceManager.GetString("MyTopic", resourceCulture);
            }
        }
        
        public static string MyTalnenex {
            get {
                return ResourceManager.GetString("MyTalnenex", resourceCulture);
            }
        }
        
        public static string Nearby {
            get {
                return ResourceManager.GetString("Nearby", resourceCulture);
            }
        }
        
        public static string NearByPeople {
            get {
                return ResourceManager.GetString("NearByPeople", resourceCulture);
            }
        }
        
        public static string NearByTalnenex {
            get {
                return ResourceManager.GetString("NearByTalnenex", resourceCulture);
            }
        }
        
        public static string NeedsBindAlert {
            get {
                return ResourceManager.GetString("NeedsBindAlert", resourceCulture);
            }
        }
        
        public static string NewComment {
            get {
                return ResourceManager.GetString("NewComment", resourceCulture);
            }
        }
        
        public static string NewCommentTitle {
            get {
                return ResourceManager.GetString("NewCommentTitle", resourceCulture);
            }
        }
        
        public static string NewFans {
            get {
                return ResourceManager.GetString("NewFans", resourceCulture);
            }
        }
        
        public static string NewGroupTitle {
            get {
                return ResourceManager.GetString("NewGroupTitle", resourceCulture);
            }
        }
        
        public static string NewMention {
            get {
                return ResourceManager.GetString("NewMention", resourceCulture);
            }
        }
        
        public static string NewMentionTitle {
            get {
                return ResourceManager.GetString("NewMentionTitle", resourceCulture);
            }
        }
        
        public static string NewMessage {
            get {
                return ResourceManager.GetString("NewMessage", resourceCulture);
            }
        }
        
        public static string NewMessageTitle {
            get {
                return ResourceManager.GetString("NewMessageTitle", resourceCulture);
            }
        }
        
        public static string NewNotice {
            get {
                return ResourceManager.GetString("NewNotice", resourceCulture);
            }
        }
        
        public static string NewNoticeTitle {
            get {
                return ResourceManager.GetString("NewNoticeTitle", resourceCulture);
            }
        }
        
        public static string NewVersionTip {
            get {
                return ResourceManager.GetString("NewVersionTip", resourceCulture);
            }
        }
        
        public static string NewTalnenex {
            get {
                return ResourceManager.GetString("NewTalnenex", resourceCulture);
            }
        }
        
        public static string NextSong {
            get {
                return ResourceManager.GetString("NextSong", resourceCulture);
            }
        }
        
        public static string Nickname {
            get {
                return ResourceManager.GetString("Nickname", resourceCulture);
            }
        }
        
        public static string NicknameEmpty {
            get {
                return ResourceManager.GetString("NicknameEmpty", resourceCulture);
            }
        }
        
        public static string NicknameError {
            get {
                return ResourceManager.GetString("NicknameError", resourceCulture);
            }
        }
        
        public static string NicknameError1 {
            get {
                return ResourceManager.GetString("NicknameError1", resourceCulture);
            }
        }
        
        public static string NightMode {
            get {
                return ResourceManager.GetString("NightMode", resourceCulture);
            }
        }
        
        public static string NoAddressbookAlert {
            get {
                return ResourceManager.GetString("NoAddressbookAlert", resourceCulture);
            }
        }
        
        public static string NoComment {
            get {
                return ResourceManager.GetString("NoComment", resourceCulture);
            }
        }
        
        public static string NoData {
            get {
                return ResourceManager.GetString("NoData", resourceCulture);
            }
        }
        
        public static string NoDMTip {
            get {
                return ResourceManager.GetString("NoDMTip", resourceCulture);
            }
        }
        
        public static string NoGroup {
            get {
                return ResourceManager.GetString("NoGroup", resourceCulture);
            }
        }
        
        public static string NoImageMode {
            get {
                return ResourceManager.GetString("NoImageMode", resourceCulture);
            }
        }
        
        public static string NoLocation {
            get {
                return ResourceManager.GetString("NoLocation", resourceCulture);
            }
        }
        
        public static string NoNewCommentTitle {
            get {
                return ResourceManager.GetString("NoNewCommentTitle", resourceCulture);
            }
        }
        
        public static string NoNewMentionTitle {
            get {
                return ResourceManager.GetString("NoNewMentionTitle", resourceCulture);
            }
        }
        
        public static string NoNewMessageTitle {
            get {
                return ResourceManager.GetString("NoNewMessageTitle", resourceCulture);
            }
        }
        
        public static string NoNewNoticeTitle {
            get {
                return ResourceManager.GetString("NoNewNoticeTitle", resourceCulture);
            }
        }
        
        public static string NoNewTalnenex {
            get {
                return ResourceManager.GetString("NoNewTalnenex", resourceCulture);
            }
        }
        
        public static string NoPositionTip {
            get {
                return ResourceManager.GetString("NoPositionTip", resourceCulture);
            }
        }
        
        public static string NoRecord {
            get {
                return ResourceManager.GetString("NoRecord", resourceCulture);
            }
        }
        
        public static string Notification {
            get {
                return ResourceManager.GetString("Notification", resourceCulture);
            }
        }
        
        public static string NotificationReceivedSection {
            get {
                return ResourceManager.GetString("NotificationReceivedSection", resourceCulture);
            }
        }
        
        public static string NullContentTip {
            get {
                return ResourceManager.GetString("NullContentTip", resourceCulture);
            }
        }
        
        public static string OfficialAccountName {
            get {
                return ResourceManager.GetString("OfficialAccountName", resourceCulture);
            }
        }
        
        public static string OfTalnenex {
            get {
                return ResourceManager.GetString("OfTalnenex", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string OpenGroup {
            get {
                return ResourceManager.GetString("OpenGroup", resourceCulture);
            }
        }
        
        public static string OpenGroups {
            get {
                return ResourceManager.GetString("OpenGroups", resourceCulture);
            }
        }
        
        public static string OpenInIE {
            get {
                return ResourceManager.GetString("OpenInIE", resourceCulture);
            }
        }
        
        public static string OpenMaphybrid {
            get {
                return ResourceManager.GetString("OpenMaphybrid", resourceCulture);
            }
        }
        
        public static string Options {
            get {
                return ResourceManager.GetString("Options", resourceCulture);
            }
        }
        
        public static string OrientationSwitch {
            get {
                return ResourceManager.GetString("OrientationSwitch", resourceCulture);
            }
        }
        
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        public static string PasswordCanNotEmpty {
            get {
                return ResourceManager.GetString("PasswordCanNotEmpty", resourceCulture);
            }
        }
        
        public static string Person {
            get {
                return ResourceManager.GetString("Person", resourceCulture);
            }
        }
        
        public static string Pink {
            get {
                return ResourceManager.GetString("Pink", resourceCulture);
            }
        }
        
        public static string PinToStart {
            get {
                return ResourceManager.GetString("PinToStart", resourceCulture);
            }
        }
        
        public static string PleaseTalk {
            get {
                return ResourceManager.GetString("PleaseTalk", resourceCulture);
            }
        }
        
        public static string PressAndTalk {
            get {
                return ResourceManager.GetString("PressAndTalk", resourceCulture);
            }
        }
        
        public static string PreviewImageMode {
            get {
                return ResourceManager.GetString("PreviewImageMode", resourceCulture);
            }
        }
        
        public static string PrivateMessage {
            get {
                return ResourceManager.GetString("PrivateMessage", resourceCulture);
            }
        }
        
        public static string PrivateSetting {
            get {
                return ResourceManager.GetString("PrivateSetting", resourceCulture);
            }
        }
        
        public static string Profile {
            get {
                return ResourceManager.GetString("Profile", resourceCulture);
            }
        }
        
        public static string Publish {
            get {
                return ResourceManager.GetString("Publish", resourceCulture);
            }
        }
        
        public static string PushAlertTitle {
            get {
                return ResourceManager.GetString("PushAlertTitle", resourceCulture);
            }
        }
        
        public static string PushChangeFail {
            get {
                return ResourceManager.GetString("PushChangeFail", resourceCulture);
            }
        }
        
        public static string PushChangeSucess {
            get {
                return ResourceManager.GetString("PushChangeSucess", resourceCulture);
            }
        }
        
        public static string PushNotification {
            get {
                return ResourceManager.GetString("PushNotification", resourceCulture);
            }
        }
        
        public static string PushNotificationTip {
            get {
                return ResourceManager.GetString("PushNotificationTip", resourceCulture);
            }
        }
        
        public static string Puzzle {
            get {
                return ResourceManager.GetString("Puzzle", resourceCulture);
            }
        }
        
        public static string Puzzle_AddDelete {
            get {
                return ResourceManager.GetString("Puzzle_AddDelete", resourceCulture);
            }
        }
        
        public static string Puzzle_CameraRoll {
            get {
                return ResourceManager.GetString("Puzzle_CameraRoll", resourceCulture);
            }
        }
        
        public static string Puzzle_ChooseTemplate {
            get {
                return ResourceManager.GetString("Puzzle_ChooseTemplate", resourceCulture);
            }
        }
        
        public static string Puzzle_Default {
            get {
                return ResourceManager.GetString("Puzzle_Default", resourceCulture);
            }
        }
        
        public static string Puzzle_Favorite {
            get {
                return ResourceManager.GetString("Puzzle_Favorite", resourceCulture);
            }
        }
        
        public static string Puzzle_Saved {
            get {
                return ResourceManager.GetString("Puzzle_Saved", resourceCulture);
            }
        }
        
        public static string Puzzle_SelectTip1 {
            get {
                return ResourceManager.GetString("Puzzle_SelectTip1", resourceCulture);
            }
        }
        
        public static string Puzzle_SelectTip2 {
            get {
                return ResourceManager.GetString("Puzzle_SelectTip2", resourceCulture);
            }
        }
        
        public static string PuzzleLessTip {
            get {
                return ResourceManager.GetString("PuzzleLessTip", resourceCulture);
            }
        }
        
        public static string PuzzleMaxTip {
            get {
                return ResourceManager.GetString("PuzzleMaxTip", resourceCulture);
            }
        }
        
        public static string QueueNewTalnenexTip {
            get {
                return ResourceManager.GetString("QueueNewTalnenexTip", resourceCulture);
            }
        }
        
        public static string QueueSendFailed {
            get {
                return ResourceManager.GetString("QueueSendFailed", resourceCulture);
            }
        }
        
        public static string QueueSending {
            get {
                return ResourceManager.GetString("QueueSending", resourceCulture);
            }
        }
        
        public static string QueueSendingNow {
            get {
                return ResourceManager.GetString("QueueSendingNow", resourceCulture);
            }
        }
        
        public static string QueueSendSuccess {
            get {
                return ResourceManager.GetString("QueueSendSuccess", resourceCulture);
            }
        }
        
        public static string QuicklyFindFriends {
            get {
                return ResourceManager.GetString("QuicklyFindFriends", resourceCulture);
            }
        }
        
        public static string QuickSendFailAlert {
            get {
                return ResourceManager.GetString("QuickSendFailAlert", resourceCulture);
            }
        }
        
        public static string RandomContent {
            get {
                return ResourceManager.GetString("RandomContent", resourceCulture);
            }
        }
        
        public static string ReadMode {
            get {
                return ResourceManager.GetString("ReadMode", resourceCulture);
            }
        }
        
        public static string RecentContacts {
            get {
                return ResourceManager.GetString("RecentContacts", resourceCulture);
            }
        }
        
        public static string RecentTopic {
            get {
                return ResourceManager.GetString("RecentTopic", resourceCulture);
            }
        }
        
        public static string RecommendUser {
            get {
                return ResourceManager.GetString("RecommendUser", resourceCulture);
            }
        }
        
        public static string Record {
            get {
                return ResourceManager.GetString("Record", resourceCulture);
            }
        }
        
        public static string RecordTimeShortTip {
            get {
                return ResourceManager.GetString("RecordTimeShortTip", resourceCulture);
            }
        }
        
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        public static string RegAccount {
            get {
                return ResourceManager.GetString("RegAccount", resourceCulture);
            }
        }
        
        public static string RegactFail {
            get {
                return ResourceManager.GetString("RegactFail", resourceCulture);
            }
        }
        
        public static string Register {
            get {
                return ResourceManager.GetString("Register", resourceCulture);
            }
        }
        
        public static string RegisterByEmail {
            get {
                return ResourceManager.GetString("RegisterByEmail", resourceCulture);
            }
        }
        
        public static string RegisterByMessage {
            get {
                return ResourceManager.GetString("RegisterByMessage", resourceCulture);
            }
        }
        
        public static string RegisterMethod {
            get {
                return ResourceManager.GetString("RegisterMethod", resourceCulture);
            }
        }
        
        public static string RegisterWelcome {
            get {
                return ResourceManager.GetString("RegisterWelcome", resourceCulture);
            }
        }
        
        public static string ReleaseAndSend {
            get {
                return ResourceManager.GetString("ReleaseAndSend", resourceCulture);
            }
        }
        
        public static string Remark {
            get {
                return ResourceManager.GetString("Remark", resourceCulture);
            }
        }
        
        public static string RemarkDescription {
            get {
                return ResourceManager.GetString("RemarkDescription", resourceCulture);
            }
        }
        
        public static string RemarkNever {
            get {
                return ResourceManager.GetString("RemarkNever", resourceCulture);
            }
        }
        
        public static string RemarkNext {
            get {
                return ResourceManager.GetString("RemarkNext", resourceCulture);
            }
        }
        
        public static string RemarkNow {
            get {
                return ResourceManager.GetString("RemarkNow", resourceCulture);
            }
        }
        
        public static string RemarkTitle {
            get {
                return ResourceManager.GetString("RemarkTitle", resourceCulture);
            }
        }
        
        public static string RemoveFollower {
            get {
                return ResourceManager.GetString("RemoveFollower", resourceCulture);
            }
        }
        
        public static string RemoveFollowerConfirm {
            get {
                return ResourceManager.GetString("RemoveFollowerConfirm", resourceCulture);
            }
        }
        
        public static string RemoveFollowerSucceed {
            get {
                return ResourceManager.GetString("RemoveFollowerSucceed", resourceCulture);
            }
        }
        
        public static string Reply {
            get {
                return ResourceManager.GetString("Reply", resourceCulture);
            }
        }
        
        public static string ReplyComment {
            get {
                return ResourceManager.GetString("ReplyComment", resourceCulture);
            }
        }
        
        public static string ReplyCommentSmall {
            get {
                return ResourceManager.GetString("ReplyCommentSmall", resourceCulture);
            }
        }
        
        public static string ReportSpam {
            get {
                return ResourceManager.GetString("ReportSpam", resourceCulture);
            }
        }
        
        public static string ReportSpamContent {
            get {
                return ResourceManager.GetString("ReportSpamContent", resourceCulture);
            }
        }
        
        public static string ReportSpamSucceed {
            get {
                return ResourceManager.GetString("ReportSpamSucceed", resourceCulture);
            }
        }
        
        public static string ReportSpamType {
            get {
                return ResourceManager.GetString("ReportSpamType", resourceCulture);
            }
        }
        
        public static string Repost {
            get {
                return ResourceManager.GetString("Repost", resourceCulture);
            }
        }
        
        public static string RepostToMessage {
            get {
                return ResourceManager.GetString("RepostToMessage", resourceCulture);
            }
        }
        
        public static string RepostTalnenex {
            get {
                return ResourceManager.GetString("RepostTalnenex", resourceCulture);
            }
        }
        
        public static string RepostTalnenexRecommend {
            get {
                return ResourceManager.GetString("RepostTalnenexRecommend", resourceCulture);
            }
        }
        
        public static string RetweetReasonOutOfLimit {
            get {
                return ResourceManager.GetString("RetweetReasonOutOfLimit", resourceCulture);
            }
        }
        
        public static string RotateLeft {
            get {
                return ResourceManager.GetString("RotateLeft", resourceCulture);
            }
        }
        
        public static string RotateLeftRight {
            get {
                return ResourceManager.GetString("RotateLeftRight", resourceCulture);
            }
        }
        
        public static string RotateNighty {
            get {
                return ResourceManager.GetString("RotateNighty", resourceCulture);
            }
        }
        
        public static string RotateRight {
            get {
                return ResourceManager.GetString("RotateRight", resourceCulture);
            }
        }
        
        public static string RotateTopBottom {
            get {
                return ResourceManager.GetString("RotateTopBottom", resourceCulture);
            }
        }
        
        public static string RumourAlert {
            get {
                return ResourceManager.GetString("RumourAlert", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string SaveDraft {
            get {
                return ResourceManager.GetString("SaveDraft", resourceCulture);
            }
        }
        
        public static string SaveDraftSuccess {
            get {
                return ResourceManager.GetString("SaveDraftSuccess", resourceCulture);
            }
        }
        
        public static string SavedSuccessfully {
            get {
                return ResourceManager.GetString("SavedSuccessfully", resourceCulture);
            }
        }
        
        public static string SaveFailed {
            get {
                return ResourceManager.GetString("SaveFailed", resourceCulture);
            }
        }
        
        public static string SaveGifAlert {
            get {
                return ResourceManager.GetString("SaveGifAlert", resourceCulture);
            }
        }
        
        public static string SavingImage {
            get {
                return ResourceManager.GetString("SavingImage", resourceCulture);
            }
        }
        
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        public static string SearchContent {
            get {
                return ResourceManager.GetString("SearchContent", resourceCulture);
            }
        }
        
        public static string SearchFans {
            get {
                return ResourceManager.GetString("SearchFans", resourceCulture);
            }
        }
        
        public static string SearchFromInternet {
            get {
                return ResourceManager.GetString("SearchFromInternet", resourceCulture);
            }
        }
        
        public static string SearchHistory {
            get {
                return ResourceManager.GetString("SearchHistory", resourceCulture);
            }
        }
        
        public static string Searching {
            get {
                return ResourceManager.GetString("Searching", resourceCulture);
            }
        }
        
        public static string SearchNearbyLocation {
            get {
                return ResourceManager.GetString("SearchNearbyLocation", resourceCulture);
            }
        }
        
        public static string SearchPeople {
            get {
                return ResourceManager.GetString("SearchPeople", resourceCulture);
            }
        }
        
        public static string SearchPeopleAndTalnenex {
            get {
                return ResourceManager.GetString("SearchPeopleAndTalnenex", resourceCulture);
            }
        }
        
        public static string SearchUserTip {
            get {
                return ResourceManager.GetString("SearchUserTip", resourceCulture);
            }
        }
        
        public static string Second {
            get {
                return ResourceManager.GetString("Second", resourceCulture);
            }
        }
        
        public static string Seconds {
            get {
                return ResourceManager.GetString("Seconds", resourceCulture);
            }
        }
        
        public static string SelectGroup {
            get {
                return ResourceManager.GetString("SelectGroup", resourceCulture);
            }
        }
        
        public static string SelectGroupUser {
            get {
                return ResourceManager.GetString("SelectGroupUser", resourceCulture);
            }
        }
        
        public static string SelectLocation {
            get {
                return ResourceManager.GetString("SelectLocation", resourceCulture);
            }
        }
        
        public static string SendAll {
            get {
                return ResourceManager.GetString("SendAll", resourceCulture);
            }
        }
        
        public static string SendingQueue {
            get {
                return ResourceManager.GetString("SendingQueue", resourceCulture);
            }
        }
        
        public static string SendingTalnenex {
            get {
                return ResourceManager.GetString("SendingTalnenex", resourceCulture);
            }
        }
        
        public static string SendMessageTitle {
            get {
                return ResourceManager.GetString("SendMessageTitle", resourceCulture);
            }
        }
        
        public static string SendPMSuccess {
            get {
                return ResourceManager.GetString("SendPMSuccess", resourceCulture);
            }
        }
        
        public static string SendTalnenex {
            get {
                return ResourceManager.GetString("SendTalnenex", resourceCulture);
            }
        }
        
        public static string SendTalnenexSuccess {
            get {
                return ResourceManager.GetString("SendTalnenexSuccess", resourceCulture);
            }
        }
        
        public static string ServiceNumberTip {
            get {
                return ResourceManager.GetString("ServiceNumberTip", resourceCulture);
            }
        }
        
        public static string ServiceWeiqun {
            get {
                return ResourceManager.GetString("ServiceWeiqun", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string SeviceNumberCompany {
            get {
                return ResourceManager.GetString("SeviceNumberCompany", resourceCulture);
            }
        }
        
        public static string SeviceNumberPersonal {
            get {
                return ResourceManager.GetString("SeviceNumberPersonal", resourceCulture);
            }
        }
        
        public static string ShareBySMS {
            get {
                return ResourceManager.GetString("ShareBySMS", resourceCulture);
            }
        }
        
        public static string ShareEmailBeginning {
            get {
                return ResourceManager.GetString("ShareEmailBeginning", resourceCulture);
            }
        }
        
        public static string ShareEmailSubject {
            get {
                return ResourceManager.GetString("ShareEmailSubject", resourceCulture);
            }
        }
        
        public static string ShareImage {
            get {
                return ResourceManager.GetString("ShareImage", resourceCulture);
            }
        }
        
        public static string ShareLocation {
            get {
                return ResourceManager.GetString("ShareLocation", resourceCulture);
            }
        }
        
        public static string ShareVoice {
            get {
                return ResourceManager.GetString("ShareVoice", resourceCulture);
            }
        }
        
        public static string SimplifiedChinese {
            get {
                return ResourceManager.GetString("SimplifiedChinese", resourceCulture);
            }
        }
        
        public static string JalvabexYellow {
            get {
                return ResourceManager.GetString("JalvabexYellow", resourceCulture);
            }
        }
        
        public static string SkinSetting {
            get {
                return ResourceManager.GetString("SkinSetting", resourceCulture);
            }
        }
        
        public static string SkyBlue {
            get {
                return ResourceManager.GetString("SkyBlue", resourceCulture);
            }
        }
        
        public static string Small {
            get {
                return ResourceManager.GetString("Small", resourceCulture);
            }
        }
        
        public static string SMSInviteFriend {
            get {
                return ResourceManager.GetString("SMSInviteFriend", resourceCulture);
            }
        }
        
        public static string SMSShare {
            get {
                return ResourceManager.GetString("SMSShare", resourceCulture);
            }
        }
        
        public static string Sound {
            get {
                return ResourceManager.GetString("Sound", resourceCulture);
            }
        }
        
        public static string StarUsers {
            get {
                return ResourceManager.GetString("StarUsers", resourceCulture);
            }
        }
        
        public static string StatsLogin {
            get {
                return ResourceManager.GetString("StatsLogin", resourceCulture);
            }
        }
        
        public static string StatusLoading {
            get {
                return ResourceManager.GetString("StatusLoading", resourceCulture);
            }
        }
        
        public static string StopRecord {
            get {
                return ResourceManager.GetString("StopRecord", resourceCulture);
            }
        }
        
        public static string String {
            get {
                return ResourceManager.GetString("String", resourceCulture);
            }
        }
        
        public static string Support {
            get {
                return ResourceManager.GetString("Support", resourceCulture);
            }
        }
        
        public static string SureToExitTalnenex {
            get {
                return ResourceManager.GetString("SureToExitTalnenex", resourceCulture);
            }
        }
        
        public static string SureToQuitChat {
            get {
                return ResourceManager.GetString("SureToQuitChat", resourceCulture);
            }
        }
        
        public static string SwitchAccount {
            get {
                return ResourceManager.GetString("SwitchAccount", resourceCulture);
            }
        }
        
        public static string SwitchUser {
            get {
                return ResourceManager.GetString("SwitchUser", resourceCulture);
            }
        }
        
        public static string SyncingContacts {
            get {
                return ResourceManager.GetString("SyncingContacts", resourceCulture);
            }
        }
        
        public static string SystemDark {
            get {
                return ResourceManager.GetString("SystemDark", resourceCulture);
            }
        }
        
        public static string TakePhoto {
            get {
                return ResourceManager.GetString("TakePhoto", resourceCulture);
            }
        }
        
        public static string Text {
            get {
                return ResourceManager.GetString("Text", resourceCulture);
            }
        }
        
        public static string Tip {
            get {
                return ResourceManager.GetString("Tip", resourceCulture);
            }
        }
        
        public static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        public static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }
        
        public static string TouchHereToInput {
            get {
                return ResourceManager.GetString("TouchHereToInput", resourceCulture);
            }
        }
        
        public static string TraditionChinese {
            get {
                return ResourceManager.GetString("TraditionChinese", resourceCulture);
            }
        }
        
        public static string TransmitSimultaneously {
            get {
                return ResourceManager.GetString("TransmitSimultaneously", resourceCulture);
            }
        }
        
        public static string Trend {
            get {
                return ResourceManager.GetString("Trend", resourceCulture);
            }
        }
        
        public static string UnFollow {
            get {
                return ResourceManager.GetString("UnFollow", resourceCulture);
            }
        }
        
        public static string UnKnowError {
            get {
                return ResourceManager.GetString("UnKnowError", resourceCulture);
            }
        }
        
        public static string UnlockBlackList {
            get {
                return ResourceManager.GetString("UnlockBlackList", resourceCulture);
            }
        }
        
        public static string UnsendedAlert {
            get {
                return ResourceManager.GetString("UnsendedAlert", resourceCulture);
            }
        }
        
        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        public static string UpdateAddressBook {
            get {
                return ResourceManager.GetString("UpdateAddressBook", resourceCulture);
            }
        }
        
        public static string UpdateAddressBookFirstTime {
            get {
                return ResourceManager.GetString("UpdateAddressBookFirstTime", resourceCulture);
            }
        }
        
        public static string UpdateContacts {
            get {
                return ResourceManager.GetString("UpdateContacts", resourceCulture);
            }
        }
        
        public static string UpdateProfileSuccess {
            get {
                return ResourceManager.GetString("UpdateProfileSuccess", resourceCulture);
            }
        }
        
        public static string UploadImageQuality {
            get {
                return ResourceManager.GetString("UploadImageQuality", resourceCulture);
            }
        }
        
        public static string UploadingLocation {
            get {
                return ResourceManager.GetString("UploadingLocation", resourceCulture);
            }
        }
        
        public static string UsageAgreement {
            get {
                return ResourceManager.GetString("UsageAgreement", resourceCulture);
            }
        }
        
        public static string UseLocation {
            get {
                return ResourceManager.GetString("UseLocation", resourceCulture);
            }
        }
        
        public static string UserExitsInGroup {
            get {
                return ResourceManager.GetString("UserExitsInGroup", resourceCulture);
            }
        }
        
        public static string UserFeedBack {
            get {
                return ResourceManager.GetString("UserFeedBack", resourceCulture);
            }
        }
        
        public static string UsernameCanNotEmpty {
            get {
                return ResourceManager.GetString("UsernameCanNotEmpty", resourceCulture);
            }
        }
        
        public static string Verified {
            get {
                return ResourceManager.GetString("Verified", resourceCulture);
            }
        }
        
        public static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        public static string Vibrant {
            get {
                return ResourceManager.GetString("Vibrant", resourceCulture);
            }
        }
        
        public static string ViewBigImage {
            get {
                return ResourceManager.GetString("ViewBigImage", resourceCulture);
            }
        }
        
        public static string ViewLog {
            get {
                return ResourceManager.GetString("ViewLog", resourceCulture);
            }
        }
        
        public static string Voice {
            get {
                return ResourceManager.GetString("Voice", resourceCulture);
            }
        }
        
        public static string Talnenex {
            get {
                return ResourceManager.GetString("Talnenex", resourceCulture);
            }
        }
        
        public static string Talnenex_Music {
            get {
                return ResourceManager.GetString("Talnenex_Music", resourceCulture);
            }
        }
        
        public static string Talnenex_Orign {
            get {
                return ResourceManager.GetString("Talnenex_Orign", resourceCulture);
            }
        }
        
        public static string Talnenex_Pic {
            get {
                return ResourceManager.GetString("Talnenex_Pic", resourceCulture);
            }
        }
        
        public static string Talnenex_Video {
            get {
                return ResourceManager.GetString("Talnenex_Video", resourceCulture);
            }
        }
        
        public static string TalnenexAddress {
            get {
                return ResourceManager.GetString("TalnenexAddress", resourceCulture);
            }
        }
        
        public static string TalnenexCanNotRepostAlert {
            get {
                return ResourceManager.GetString("TalnenexCanNotRepostAlert", resourceCulture);
            }
        }
        
        public static string TalnenexComment {
            get {
                return ResourceManager.GetString("TalnenexComment", resourceCulture);
            }
        }
        
        public static string TalnenexContent {
            get {
                return ResourceManager.GetString("TalnenexContent", resourceCulture);
            }
        }
        
        public static string TalnenexDetail {
            get {
                return ResourceManager.GetString("TalnenexDetail", resourceCulture);
            }
        }
        
        public static string TalnenexOriginalContent {
            get {
                return ResourceManager.GetString("TalnenexOriginalContent", resourceCulture);
            }
        }
        
        public static string TalnenexOriginComment {
            get {
                return ResourceManager.GetString("TalnenexOriginComment", resourceCulture);
            }
        }
        
        public static string TalnenexOriginRepost {
            get {
                return ResourceManager.GetString("TalnenexOriginRepost", resourceCulture);
            }
        }
        
        public static string TalnenexRefreshCount {
            get {
                return ResourceManager.GetString("TalnenexRefreshCount", resourceCulture);
            }
        }
        
        public static string TalnenexSquare {
            get {
                return ResourceManager.GetString("TalnenexSquare", resourceCulture);
            }
        }
        
        public static string TalnenexTaskDescription {
            get {
                return ResourceManager.GetString("TalnenexTaskDescription", resourceCulture);
            }
        }
        
        public static string Welcome {
            get {
                return ResourceManager.GetString("Welcome", resourceCulture);
            }
        }
        
        public static string WP7 {
            get {
                return ResourceManager.GetString("WP7", resourceCulture);
            }
        }
        
        public static string Year {
            get {
                return ResourceManager.GetString("Year", resourceCulture);
            }
        }
        
        public static string YellowTheme {
            get {
                return ResourceManager.GetString("YellowTheme", resourceCulture);
            }
        }
    }
}
