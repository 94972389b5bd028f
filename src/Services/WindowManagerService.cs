using log4net;
using System;
using System.Runtime.Remoting;
using System.Windows;

namespace LansaLin.Gobble.Services
{
    /// <summary>
    /// 鼠标窗口定位服务
    /// 联动/规避MDI窗口 - 位置恢复（安全性）
    /// </summary>
    public class WindowManagerService : MarshalByRefObject, IDisposable
    {
        public Rect MainWindowRect { get; set; }
        /// <summary>
        /// 获取窗口位置信息
        /// </summary>
        /// <returns></returns>
        public Rect GetMainWindowRect()
        {
            Rect rlt = new Rect();
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var mw = Application.Current.MainWindow;
                rlt = new Rect(mw.Left, mw.Top, mw.ActualWidth, mw.ActualHeight);
            }));
            return rlt;
        }

        public void Dispose()
        {

        }
    }
}
