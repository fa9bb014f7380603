/*
 * Map file source: Resources is zero, FileSystem is one.
 */
using UnityEngine;

public enum MapFileType
{
	Resources,
	FileSystem,
}
