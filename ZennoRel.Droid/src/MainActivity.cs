/*
 * Hosts the Xamarin.Forms app as the Android launcher activity. OnCreate publishes the activity
 * through the static Instance, initialises the plugins, renderers and Forms, creates the
 * notification channel, loads the shared app and then configures the image loader. The image
 * loader's logger is resolved from the shared Autofac container through Resolve. Permission
 * results are passed on to the permissions plugin, and the version name is exposed to Java under
 * an exported name.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Autofac;
using FFImageLoading;
using FFImageLoading.Config;
using FFImageLoading.Forms.Platform;
using ZennoRel.Droid.Renderers;
using ZennoRel.Droid.Setup;
using ZennoRel.Portable.Interfaces;
using Java.Interop;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ZennoRel.Droid
{
    /// <summary>
    /// Screen size and orientation changes go to the running activity instead of recreating it;
    /// OnCreate also pins the orientation to portrait.
    /// </summary>
    [Activity(MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        public const int NOTIFICATION_ID = 100;
        public const string CHANNEL_ID = "ZennoRel_NotificationChannel";
        private string AppVersionName
        {
            get
            {
                // Looked up from the package manager on every read, with no extra flags.
                return Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionName;
            }
        }

        /// <summary>
        /// Null until the first OnCreate; after that it points at the most recently created
        /// instance.
        /// </summary>
        internal static MainActivity Instance { get; private set; }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Lets the permissions plugin complete its pending permission requests before the base
            // handling runs.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Export makes this method callable from Java code under this name.
        /// </summary>
        [Export("GetAppVersions")]
        public string GetAppVersions()
        {
            return AppVersionName;
        }

        private IFFImageLogger FFImageLogger
        {
            get
            {
                try
                {
                    // Any resolution failure, such as an unregistered service, is written to the
                    // console and yields null, which leaves the image loader without a logger.
                    return Resolve<IFFImageLogger>();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    return null;
                }
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            Instance = this;
            // The tab and toolbar layouts must be assigned before base.OnCreate, which inflates
            // them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            RequestedOrientation = ScreenOrientation.Portrait;
            base.OnCreate(bundle);
            CrossCurrentActivity.Current.Init(this, bundle);
            Forms.Init(this, bundle);
            CreateNotificationChannel();
            CachedImageRenderer.Init(true);

            PullToRefreshLayoutRenderer.Init();
            LoadApplication(new UI.App(new Setup.Setup()));

            ImageService.Instance.Initialize(ImageLoaderConfig);
        }

        static bool ServerCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslpolicyerrors)
        {
            return ServicePointManager.ServerCertificateValidationCallback(sender, certificate, chain, sslpolicyerrors);
        }

        private Configuration ImageLoaderConfig
        {
            get
            {
                // A new Configuration is built on each read. SchedulerMaxParallelTasks is half the
                // processor count, clamped to the range 2 to 4: 2 cores give 1, which is raised to
                // 2; 8 cores give 4; 16 cores give 8, which is capped at 4.
                return new Configuration()
                {
                    MaxMemoryCacheSize = 0,
                    BitmapOptimizations = true,
                    FadeAnimationEnabled = true,
                    FadeAnimationForCachedImages = false,
                    FadeAnimationDuration = 300,
                    TransformPlaceholders = true,
                    DownsampleInterpolationMode = FFImageLoading.Work.InterpolationMode.Default,
                    HttpHeadersTimeout = 10,
                    HttpReadTimeout = 30,
                    VerbosePerformanceLogging = false,
                    VerboseMemoryCacheLogging = false,
                    VerboseLoadingCancelledLogging = false,
                    VerboseLogging = false,
                    SchedulerMaxParallelTasks = Math.Min(4, Math.Max(2, Environment.ProcessorCount / 2)),
                    DiskCacheDuration = TimeSpan.FromMinutes(30),
                    ExecuteCallbacksOnUIThread = false,
                    StreamChecksumsAsKeys = true,
                    Logger = FFImageLogger
                };
            }
        }

        protected internal void CreateNotificationChannel()
        {
            // NotificationChannel exists only from API 26 (Oreo), so older versions return without
            // creating anything.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            // Create the notification channel, but only on API 26+ because
            // the NotificationChannel class is new and not in the support library
            var channel = new NotificationChannel(Resources.GetString(Resource.String.default_notification_channel_id), "ZennoRel Notifications", NotificationImportance.Default)
            {
                Description = "Push Notifications appear here"
            };

            //create channel
            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            // The channel id comes from the default_notification_channel_id string resource rather
            // than CHANNEL_ID. Android ignores a repeated create for an existing id, so running
            // this on every OnCreate does not duplicate the channel.
            notificationManager.CreateNotificationChannel(channel);
        }

        private static T Resolve<T>()
        {
            // Resolves from the shared AppContainer.Current. Autofac throws if T is not
            // registered, which FFImageLogger catches.
            return Portable.Setup.AppContainer.Current.Resolve<T>();
        }
    }
}
