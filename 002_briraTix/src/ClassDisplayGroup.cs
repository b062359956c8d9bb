using System;
using briraTix.Dalnodex.Models;

/// <summary>
/// The group of one class, shown in its parent as the class's button; it holds the class's units.
/// </summary>
[Serializable]
public class ClassDisplayGroup : DisplayGroup, IDisplayData
{
	private readonly ClassInfo classInfo;

	public ClassDisplayGroup(ClassInfo classInfo)
	{
		this.classInfo = classInfo;
	}

	public ClassInfo GetClassInfo()
	{
		return classInfo;
	}

	public new DisplayObjectType GetDisplayType()
	{
		return DisplayObjectType.CLASS_INFO;
	}
}
