/*
 * Reports a failure in two ways: it logs the title and the exception through log4net, then shows
 * the exception's message in a modal WPF error box under that title.
 */
using log4net;
using System;
using System.Reflection;
using System.Windows;

namespace LansaLin.Gobble.Services
{
    /// <summary>
    /// 错误提示服务
    /// </summary>
    public class ErrorHandlingService
    {
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void ShowError(string title, Exception exception)
        {
            Log.Error(title, exception);
            MessageBox.Show(exception.Message, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
