/*
 * Sets up a platform: Init adds registrations to an Autofac ContainerBuilder, and
 * MakeOSSpecificUpdates receives the version view model and an error handler. The properties
 * supply App Center IDs and the enabled types.
 */
using Autofac;
using MobileApps.Core.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Interfaces
{
    [Preserve(AllMembers = true)]
    public interface ISetup
    {
        void Init(ContainerBuilder builder);
        void MakeOSSpecificUpdates( IVersionViewModel versionViewModel, IErrorHandler errorHandler );
        string iOSAppCenterApplicationID { get; }
        string AndroidAppCenterApplicationID { get; }
        Type[] AppCenterTypesEnabled { get; }
    }
}
