/*
 * Validates a group name and returns the tip to show for it.
 */
using Languages;
using CyneRel.Helper;
using CyneRel.Model;
using CyneRel.Service;
using System;
using System.Net.NetworkInformation;

namespace CyneRel.Utility
{
    public class CheckValue
    {
        /// <summary>
        /// Checks run in order and each match replaces the tip. So the group-count limit (only when
        /// isAdd) wins over an existing name, which in turn wins over an empty or too-long name. A
        /// length of 9 from GetStringLength gives the exceed tip. With no match, the initial tip is
        /// returned.
        /// </summary>
        public static string CheckGroupName(string groupName, bool isAdd = true)
        {
            var tip = "";
            if (string.IsNullOrEmpty(groupName) || string.IsNullOrEmpty(groupName.Trim()))
            {
                tip = TalnenexLanguages.NullContentTip;
            }
            else if (StringHelper.GetStringLength(groupName) > 8)
            {
                tip = TalnenexLanguages.GroupNameExceedTip;
            }

            if (AddressBookService.IsGroupNameExits(groupName))
            {
                tip = TalnenexLanguages.GroupNameExists;
            }

            if (isAdd && AddressBookService.IsGroupExceed())
            {
                tip = TalnenexLanguages.GroupExceedTip;
            }
            return tip;
        }
    }
}
