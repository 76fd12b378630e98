/*
 * Shows a tab-by-tab tutorial: eight tabs stepped through with Previous and Next, five of which
 * play animated GIFs. The constructor defers loading the GIFs until the dispatcher is idle, so the
 * window can show before the images decode. The two button handlers keep the buttons enabled or
 * disabled to match the tab index.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Interop;

namespace MeshBrowser
{
    /// <summary>
    /// Interaction logic for WelcomeWizard.xaml
    /// </summary>
    public partial class WelcomeWizard : Window
    {
        public WelcomeWizard()
        {
            InitializeComponent();
            // The worker thread only posts the work back to the UI thread. Invoke at SystemIdle
            // priority runs the loading after pending layout and rendering, and blocks the worker
            // until it finishes. The images must be set on the UI thread because they belong to
            // it.
            new Thread(() =>
               {
                   this.Dispatcher.Invoke(DispatcherPriority.SystemIdle, new Action(() =>
                   {
                       // hmm so wpf requires absolute paths for images/videos/etc
                       // using Assembly class is a work around two hardcode the name of the resource assembly
                       System.Reflection.Assembly executingAssembly = this.GetType().Assembly;
                       // An assembly display name has the form "Name, Version=..., Culture=...,
                       // PublicKeyToken=...", so the text before the first comma is the short
                       // name.
                       string assemblyShortName = executingAssembly.ToString().Split(',')[0];
                       // The pack URI form application:,,,/ShortName;component/path addresses a
                       // resource compiled into that named assembly.
                       Uri uri = new Uri(String.Format("pack://application:,,,/{0};component/Resources/MBRotate.gif", assemblyShortName));
                       WpfAnimatedGif.ImageBehavior.SetAnimatedSource(gif1, new BitmapImage(uri));
                       uri = new Uri(String.Format("pack://application:,,,/{0};component/Resources/MBRoll.gif", assemblyShortName));
                       WpfAnimatedGif.ImageBehavior.SetAnimatedSource(gif2, new BitmapImage(uri));
                       uri = new Uri(String.Format("pack://application:,,,/{0};component/Resources/MBZoom.gif", assemblyShortName));
                       WpfAnimatedGif.ImageBehavior.SetAnimatedSource(gif3, new BitmapImage(uri));
                       uri = new Uri(String.Format("pack://application:,,,/{0};component/Resources/MBTranslate.gif", assemblyShortName));
                       WpfAnimatedGif.ImageBehavior.SetAnimatedSource(gif4, new BitmapImage(uri));
                       uri = new Uri(String.Format("pack://application:,,,/{0};component/Resources/MBLighting.gif", assemblyShortName));
                       WpfAnimatedGif.ImageBehavior.SetAnimatedSource(gif5, new BitmapImage(uri));
                   }));
               }).Start();
        }
        
        /// <summary>
        /// Tab indices run from 0 to 7, matching the eight tabs in the layout. For example, going
        /// from tab 6 to tab 7 disables Next, and leaving tab 0 for tab 1 re-enables Previous.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            tabControl1.SelectedIndex++;
            if (tabControl1.SelectedIndex == 7)
                NextButton.IsEnabled = false;
            if (tabControl1.SelectedIndex == 1)
                PreviousButton.IsEnabled = true;

        }

        /// <summary>
        /// This mirrors Next: reaching tab 0 disables Previous, and stepping back from tab 7 to tab
        /// 6 re-enables Next.
        /// </summary>
        private void PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            tabControl1.SelectedIndex--;
            if (tabControl1.SelectedIndex == 0)
                PreviousButton.IsEnabled = false;
            if (tabControl1.SelectedIndex == 6)
                NextButton.IsEnabled = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
