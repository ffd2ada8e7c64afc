namespace CyneRel.Common
{
    /// <summary>
    /// Messenger keys of the dialogs. A dialog view model's Open sends its ToString, which is its
    /// full type name, so each value here is the name of the dialog view model it opens.
    /// </summary>
    public static class MessageConstants
    {
        public const string EditGroup = "CyneRel.ViewModel.EditGroupViewModel";
        public const string ViewMiddleImage = "CyneRel.ViewModel.MiddleImageViewModel";
        public const string AccountAbnoamalVM = "CyneRel.ViewModel.AccountAbnormalViewModel";
        public const string CreateGroupVM = "CyneRel.ViewModel.CreateGroupViewModel";
        public const string RemarkVM = "CyneRel.ViewModel.RemarkViewModel";
        public const string WeiboGroupVM = "CyneRel.ViewModel.WeiboGroupViewModel";
    }
}
