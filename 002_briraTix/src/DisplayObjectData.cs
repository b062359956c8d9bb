/*
 * Holds one displayed item's content, group, type, extra parameter and optional click callback.
 */
using System;

public class DisplayObjectData
{
    public DisplayGroup ParentGroup;
    public DisplayObjectType DisplayType;
    public IDisplayData ObjectData;
    public System.Object Param;
    public Action OnClickAction = null;
}
