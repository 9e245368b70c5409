using System;

/// <summary>
/// The bundle version of this build; current.ToString() gives it as "major.minor.build".
/// </summary>
public class TrackedBundleVersion
{
	public readonly Version current = new Version(1, 0, 0);
}
