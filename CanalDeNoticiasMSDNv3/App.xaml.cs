using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CanalDeNoticiasMSDNv4.ViewModels;

namespace CanalDeNoticiasMSDNv3
{
    public partial class App : Application
    {
        /// <summary>
        /// Created on first read of ViewModel and shared by all pages for the app's lifetime.
        /// </summary>
        static MainViewModel viewModel=null;

        /// <summary>
        /// A static ViewModel used by the views to bind against.
        /// </summary>
        /// <returns>The MainViewModel object.</returns>
        public static MainViewModel ViewModel
        {
            get
            {
                // Delay creation of the view model until necessary
                if (viewModel == null)
                    viewModel = new MainViewModel();

                return viewModel;
            }
        }

        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions.
            UnhandledException += Application_UnhandledException;

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Current.Host.Settings.EnableFrameRateCounter = true;
            }

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();
        }

        /// <summary>
        /// Cached data is usable only if there is at least one video and the last refresh is at
        /// most two hours old. For example, refreshed at 10:00, it is valid at 11:59 (1.98 h) and
        /// invalid at 12:01 (2.02 h). Only Videos is checked, so empty news or article lists alone
        /// do not force a reload.
        /// </summary>
        private Boolean isValid()
        {
            if (ViewModel.Videos == null || ViewModel.Videos.Count == 0)
                return false;

            // The viewModel field cannot be null here, because ViewModel was already read earlier
            // in this method and created it.
            if (!ViewModel.LastRefresh.HasValue || (DateTime.Now - viewModel.LastRefresh.Value).TotalHours > 2)
                return false;
            return true;
        }
        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // On launch, try the copy saved in isolated storage first, and load from the network
            // only if that is still missing or stale.
            if (!isValid())
            {
                ViewModel.LoadFromIsolatedStorage();

                if (!isValid())
                {
                    ViewModel.LoadData();
                }
            }
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // On activation, try the copy saved in page state first, and reload only if that is
            // still missing or stale.
            if (!isValid())
            {
                ViewModel.LoadFromState();

                if (!isValid())
                {
                    ViewModel.LoadData();
                }
            }
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        	// Deactivation writes to state, which Activated reads back. Closing writes to isolated
        	// storage, which Launching reads. Each save must stay paired with its load.
        	ViewModel.SaveToState();
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            ViewModel.SaveToIsolatedStorage();
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            // The Navigated handler must be attached only once.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;

        }

        #endregion
    }
}
