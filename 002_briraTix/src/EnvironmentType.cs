/// <summary>
/// The back-end environments EnvironmentVariables picks its addresses and switches for.
/// </summary>
public enum EnvironmentType
{
	Production,
	Test,
	RC,
	PS,
	Development
}
