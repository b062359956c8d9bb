/*
 * Serializable pair of integers marking where a section starts and ends.
 */
using System;

[Serializable]
public class Section
{
    public int StartSection;
    public int EndSection;
}
