using System;
using briraTix.Dalnodex.Models;

/// <summary>
/// The group of a class's instructor, shown in the class as its title with a link to the
/// instructor's other classes.
/// </summary>
[Serializable]
public class ClassTittleDisplayGroup : ClassDisplayGroup, IDisplayData
{
	public ClassTittleDisplayGroup(ClassInfo classInfo) : base(classInfo)
	{
	}

	public new DisplayObjectType GetDisplayType()
	{
		return DisplayObjectType.CLASS_TITLE;
	}
}
