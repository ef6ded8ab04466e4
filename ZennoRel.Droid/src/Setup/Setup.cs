using System;
using Autofac;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MobileApps.Core.Interfaces;
using Xamarin.Forms.Internals;
using ZennoRel.Droid.Helpers;
using ZennoRel.Droid.NativeHttp;
using ZennoRel.Portable.Enums;
using ZennoRel.Portable.Interfaces;
using ZennoRel.UI.FastCell;

namespace ZennoRel.Droid.Setup
{
    /// <summary>
    /// The Android part of the container: what only the platform can give.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class Setup : ISetup
    {
        /// <summary>
        /// No App Center apps have been set up for ZennoRel, so both ids are empty.
        /// </summary>
        public string iOSAppCenterApplicationID => string.Empty;

        public string AndroidAppCenterApplicationID => string.Empty;

        public Type[] AppCenterTypesEnabled => new[] { typeof(Analytics), typeof(Crashes) };

        public void Init(ContainerBuilder builder)
        {
            // One instance: InitTracker sets the field that TrackEvent and TrackScreen use.
            builder.RegisterType<AndroidFirebaseAnalyticsHelper>().SingleInstance().As<IFirebaseAnalytics>();
            builder.RegisterType<AndroidPushNotificationHelper>().SingleInstance().As<IPushNotificationHelper>();
            builder.RegisterType<AndroidDeviceInfo>().SingleInstance().As<IDeviceInformation>();
            builder.RegisterType<EnvironmentConfigurations>().SingleInstance().As<IEnvironmentConfigurations>();
            builder.RegisterType<AndroidNativeHandler>().SingleInstance().As<INativeHandler>();
            builder.RegisterType<AndroidFileHelper>().SingleInstance().As<IFileHelper>();
            builder.RegisterType<AndroidCropImage>().SingleInstance().As<ICropImage>();
            builder.RegisterType<AndroidFastCellCache>().SingleInstance().As<IFastCellCache>();
        }

        /// <summary>
        /// The version check asks for the Android versions.
        /// </summary>
        public void MakeOSSpecificUpdates(IVersionViewModel versionViewModel, IErrorHandler errorHandler)
        {
            versionViewModel.Init(OsType.Android);
        }
    }
}
