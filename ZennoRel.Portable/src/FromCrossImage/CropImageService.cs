/*
 * Gives static access to the ICropImage resolved from the app's Autofac container on first use, so
 * the container must be built before that first use.
 */
using System;
using Autofac;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Setup;
using MobileApps.Core.Extensions;

namespace ZennoRel.Portable.FromCrossImage
{
    public class CropImageService
    {
        /// <summary>
        /// PublicationOnly lets concurrent first calls each resolve, keeping one result, and it
        /// does not cache an exception, so the next access retries. A null result is cached, so
        /// every access then throws.
        /// </summary>
        static readonly Lazy<ICropImage> s_Implementation = new Lazy<ICropImage>(CreateCropImage
            , System.Threading.LazyThreadSafetyMode.PublicationOnly);

        /// <summary>
        /// Current plugin implementation to use
        /// </summary>
        public static ICropImage Current
        {
            get
            {
                ICropImage ret = s_Implementation.Value;
                if (ret.IsNull())
                    throw new NotImplementedException("This functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
                return ret;
            }
        }

        static ICropImage CreateCropImage()
        {
            return AppContainer.Current.Resolve<ICropImage>();
        }
    }
}
