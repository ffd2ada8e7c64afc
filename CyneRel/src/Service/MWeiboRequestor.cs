/*
 * Declares the send callback: a success flag, the returned direct message, error code and text,
 * and an internal error result.
 */
using Newtonsoft.Json;
using TalbeVo.Model.JObjectDefine;
using CyneRel.UIAdapter;
using Microsoft.Phone.Net.NetworkInformation;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace CyneRel.Service
{
    public delegate void SenderCallBack(
                    bool success,
                    JDirectMessage resMsg,
                    string errCode,
                    string errMessage,
                    NetDefine.InnErrorRes error);
}
