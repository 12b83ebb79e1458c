/*
 * Shows the exception that App's unhandled-exception handler stored in the static Exception
 * property before it navigated here. The page displays that exception's message and stack trace.
 * OK returns to the previous page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace zMWebBrowser8
{
    public partial class Error : PhoneApplicationPage
    {
        public static Exception Exception { get; set; }
        public static String ErrorText { get; set; }
        public Error()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Reads the static Exception, so it must be set before this page is navigated to.
            ErrorMessage.Text = "Error Message: \n" + Exception.Message;
            ErrorStackTrace.Text = "Stack Trace: \n" + Exception.StackTrace;
        }

        /// <summary>
        /// Logs the text to the console and keeps it in ErrorText. OnNavigatedTo does not show this
        /// text.
        /// </summary>
        public static void SetError(String errorText)
        {
            System.Console.WriteLine(errorText);
            ErrorText = errorText;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }
    }
}
