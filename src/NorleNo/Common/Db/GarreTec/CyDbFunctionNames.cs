namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Names of the device functions that the expression evaluator offers (GetJtagId(), and so on).
    /// </summary>
    public static class CyDbFunctionNames
    {
        public const string GetCatalogPlacement = "GetCatalogPlacement";
        public const string GetFeatureCount = "GetFeatureCount";
        public const string GetFeatureCountDie = "GetFeatureCountDie";
        public const string GetFeatureParameter = "GetFeatureParameter";
        public const string GetFeatureParameterDie = "GetFeatureParameterDie";
        public const string GetFeatureVersion = "GetFeatureVersion";
        public const string GetJtagId = "GetJtagId";
        public const string GetMajorVersion = "GetMajorVersion";
        public const string GetMinorVersion = "GetMinorVersion";
        public const string GetResourceCount = "GetResourceCount";
        public const string GetSiliconRevision = "GetSiliconRevision";
        public const string IsValidCCppIdentifierName = "IsValidCCppIdentifierName";
        public const string IsValidCCppIdentifierWithError = "IsValidCCppIdentifierWithError";
        public const string LookupFitterDefine = "LookupFitterDefine";
    }

    /// <summary>
    /// Names of the device functions and values of the third version of the expression language.
    /// Values without parentheses in their signature are the deprecated forms, used as plain names.
    /// </summary>
    public static class CyDbFunctionNamesV3
    {
        public const string GetArchMemberName = "ArchMemberName";
        public const string GetArchMemberName2 = "CyArchMemberName";
        public const string GetArchitecture = "GetArchitecture";
        public const string GetDeviceFamily = "DeviceFamily";
        public const string GetDeviceFamily2 = "CyDeviceFamily";
        public const string GetDeviceFamilyName = "GetDeviceFamilyName";
        public const string GetDeviceInternalName = "GetDeviceInternalName";
        public const string GetDevicePackageName = "GetDevicePackageName";
        public const string GetDevicePartNumber = "GetDevicePartNumber";
        public const string GetDeviceSeriesName = "GetDeviceSeriesName";
        public const string GetPackageName = "PackageName";
        public const string GetPartNumber = "PartNumber";
    }
}
