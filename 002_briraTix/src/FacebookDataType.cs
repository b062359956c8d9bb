using System;

/// <summary>
/// The user data FacebookConnector.GetUserData asks for besides id and name.
/// </summary>
[Flags]
public enum FacebookDataType
{
    NONE = 0,
    EMAIL = 1,
    PICTURE = 2
}
