namespace App
{
    /// <summary>
    /// The answer of ActivationRecord.Fetch.
    /// </summary>
    internal enum StateKind2
    {
        InvalidKey,
        Success,
        Failed
    }

    /// <summary>
    /// The following kinds are read from BlobReader values and stored in a byte or tested as
    /// bits; the code names no member beyond those listed.
    /// </summary>
    internal enum ItemKind
    {
    }

    internal enum StatusCode
    {
    }

    /// <summary>
    /// Zero is the state before TryActivate2 has checked the licence.
    /// </summary>
    internal enum StepKind
    {
        Registered = 1
    }

    internal enum ActivationError
    {
        None,
        TrialPeriod
    }

    internal enum LicenseHost
    {
    }

    internal enum ViewKind
    {
    }

    internal enum DisplayMode
    {
    }
}
