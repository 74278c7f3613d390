/*
 * Build stamp shown by the secret menu: when and on which machine the build was made, and its
 * running build number. Serialized with the secret menu and filled in by the build process.
 */
using System;

[Serializable]
public class VersionInfo
{
    public string buildDate;
    public string buildTime;
    public string buildDevice;
    public int buildCount;
}
