using System.Runtime.Remoting;
using LansaLin.Entities;
using LansaLin.Entities.Entities;
using System;
using LansaLin.Tools;

namespace LansaLin.Gobble.Services
{
    /// <summary>
    /// 初始化数据传输服务
    /// </summary>
    public class InitManagerService : MarshalByRefObject, IDisposable
    {
        public Action<string> DataReceiver;
        public string _currentUser;
        public string _clientConfig;
        public string _serverIp;
        public string _serverPort;
        public string _isLocalMap;
        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="user"></param>
        /// <param name="config"></param>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        ///  <param name="isLocalMap">是否来自本地地图(Null)</param>
        public void InitData(Userinfo user,ClientConfig config, string ip, string port, string isLocalMap)
        {
            _currentUser = JsonHelper.SerializeObjectByNewtonJson(user);
            _clientConfig = JsonHelper.SerializeObjectByNewtonJson(config);
            _serverIp = ip;
            _serverPort = port;
            _isLocalMap = isLocalMap;
        }

        public void SendData(string clsname,string method,object[] para)
        {
            DataReceiver?.Invoke(JsonHelper.SerializeObjectByNewtonJson(new { clsname, method, para }));
        }

        public void Dispose()
        {

        }
    }
    /// <summary>
    /// 复制布防服务
    /// </summary>
    public class CopyManagerService : MarshalByRefObject, IDisposable
    {
        public string _cameraInfo;

        public void SetCameraInfo(string cameraInfo)
        {
            _cameraInfo = cameraInfo;
        }

        public void Dispose()
        {

        }
    }
    [Serializable]
    public class CameraInfoExchange
    {
        public string Id
        {
            get; set;
        }
        public string Name
        {
            get; set;
        }
        public int CameraType
        {
            get; set;
        }

        public CameraInfoExchange Parent
        {
            get; set;
        }
        public int Icon_CameraPoliceType
        {
            get; set;
        }
        public int Icon_Cameraquality
        {
            get; set;
        }
        public int Icon_CameraStatus
        {
            get; set;
        }

        public string Icon_Cameratype
        {
            get; set;
        }
        public int Icon_ConstcategoryId
        {
            get; set;
        }
        public int Icon_Dev_Type_Id
        {
            get; set;
        }

        public int Icon_Location_Type
        {
            get; set;
        }
        public bool IsGroup
        {
            get; set;
        }
        public Channelinfo CameraInfo
        {
            get;set;
        }

        public int MDevType
        {
            get; set;
        }

        public System.Collections.ObjectModel.ObservableCollection<CameraInfoExchange> CameraTrees
        {
            get; set;
        }
        public Channelgroupinfo GroupInfo
        {
            get; set;
        }
    }
}
