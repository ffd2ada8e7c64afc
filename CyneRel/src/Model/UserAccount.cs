/*
 * Keeps the logged-in user in a static property and restores it from the data manager.
 * GetCurrentUser sets CurrentUser only when a username, a token and stored user info all exist.
 */
using System;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.Model
{
    public class UserAccount
    {
        public static JInnerUser CurrentUser { get; set; }

        public static bool IsExistAccount()
        {
            return TalbeVo.DataMgr.Instance.IsExistLoginedAccount();
        }

        public static bool GetCurrentUser()
        {
            String toke;
            String toke_secret;
            TalbeVo.DataMgr.Instance.GetCurrentTokenInfo(out toke, out toke_secret);
            String usrnm = TalbeVo.DataMgr.Instance.CurrentUsername;

            // All three must be present; the token secret is read but not checked.
            if (!String.IsNullOrEmpty(usrnm)
                && !String.IsNullOrEmpty(toke)
                && null != TalbeVo.DataMgr.Instance.GetJsonUserInfo(usrnm))
            {
                Utils.Logger.Info("auto login");
                // If the stored info has no InnerUser, a warning is logged and the method returns
                // false with CurrentUser left null.
                CurrentUser = TalbeVo.DataMgr.Instance.GetJsonUserInfo(usrnm).InnerUser;
                if (null != CurrentUser)
                    return true;
                else
                    Utils.Logger.Warn("auto login failed");
            }

            return false;
        }
    }
}
