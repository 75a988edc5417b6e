/*
 * Keeps the sign-in state in step with a parent toolkit process over IPC, only when the app runs
 * as a toolkit subprogram. In that mode the constructor creates the client, and Init must then be
 * called to pick the pipe from the site flag, attach the receive handler and connect.
 * SyncRegisterInfoToToolkit writes the user info to a site-specific registry key and sends a
 * RegisterInfoChange message. An incoming RegisterInfoChange triggers AutoLogon. Messages are
 * TestClass objects serialized as JSON.
 */
using System;
using CommonRegister.Helpers;
using Newtonsoft.Json;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Models;
using ToolkitSupport.IPC;
using ToolkitSupport.Message;

namespace ReiBoot.Manager
{
    internal class RegisterStateMgr
    {
        public static RegisterStateMgr Instance => _instance;

        private ICommunication _client;

        #region Pulic Method
        protected RegisterStateMgr()
        {
            if (SiteHelper.IsToolKitSubprogram)
            {
                _client = CommunicationFactory.CreatCommunicationObject(CommunicationType.Ipc);
            }
        }

        public void Init()
        {
            // Without a client, that is outside subprogram mode, Init does nothing.
            if (_client == null)
            {
                return;
            }
            var pipeName = SiteHelper.SiteFlag.Equals("NXZ", StringComparison.InvariantCultureIgnoreCase) ? "PELBEBEX_ToolKit_Pipe": "Galtanix_ToolKit_Pipe";
            LogHelper.WriteLog("sitePipe:"+pipeName);
            _client.Init(pipeName);
            // The handler is attached before connecting, so data arriving as soon as the
            // connection opens is handled.
            _client.ReceiveData += OnReceiveData;
            _client.CreatConnect();
        }

        /// <summary>
        /// 登录状态改变后，同步到工具集里面
        /// </summary>
        public void SyncRegisterInfoToToolkit()
        {
            // Nothing is written or sent unless the user is registered and a client exists.
            if (!NewRegisterBuyHelper.IsRegisted || _client == null)
            {
                return;
            }
            //同步修改注册表
            var softReg = SiteHelper.SiteFlag.Equals("NXZ", StringComparison.InvariantCultureIgnoreCase)
                ? "SOFTWARE\\PELBEBEX\\Toolkit"
                : "SOFTWARE\\GaltaNix\\Toolkit";
            ToolKitSupport.WriteLogonInfoToRegedit(NewRegisterBuyHelper.UserInfo, softReg);

            // Only Type is set; Info is serialized as null.
            string jsonStr = JsonConvert.SerializeObject(new TestClass()
            {
                Type = OperationType.RegisterInfoChange,
            });
            _client.Send(jsonStr);
        }
        #endregion

        #region Private Method
        protected void OnReceiveData(object obj, StringEventArgs args)
        {
            var msg = args.Msg;
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }
            var type = JsonConvert.DeserializeObject<TestClass>(msg).Type;
            // Any other operation type is ignored.
            if (type == OperationType.RegisterInfoChange)
            {
                NewRegisterBuyHelper.AutoLogon();
            }
        }
        #endregion

        private static RegisterStateMgr _instance = new RegisterStateMgr();
    }

    internal class TestClass
    {
        /// <summary>
        /// JsonProperty is needed because the properties are internal, and Json.NET serializes only
        /// public members by default.
        /// </summary>
        [JsonProperty]
        internal OperationType Type { get; set; }

        [JsonProperty]
        internal object Info { get; set; }
    }
}
