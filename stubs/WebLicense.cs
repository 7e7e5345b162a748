// STAND-IN for the maker's licence library (Jalsano.WebLicense), which can't be had here.
// It refuses every access control, for every financial year, always: nothing can grant one.
namespace Jalsano.WebLicense
{
    public enum Access
    {
        TDSDeductor,
        EnableKB,
        CorpEnableKB,
        SecurityManagement,
        InterestCalculation
    }

    public class License
    {
        public LicenseFeatureList Features
        {
            get { return new LicenseFeatureList(); }
        }
    }

    public class LicenseFeatureList
    {
        public LicenseFeatures this[int financialYear]
        {
            get { return new LicenseFeatures(); }
        }
    }

    public class LicenseFeatures
    {
        public AccessControlList AccessControls
        {
            get { return new AccessControlList(); }
        }
    }

    public class AccessControlList
    {
        public bool this[Access access]
        {
            get { return false; }
        }
    }
}

namespace Jalsano.WebLicense.Facade { }
