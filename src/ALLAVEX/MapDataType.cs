/*
 * Tags a stored value's kind, from plain int to string 2D array.
 */
namespace ALLAVEX
{
	internal enum MapDataType
	{
		MAP_INT				= 1,
		MAP_INTARRAY		= 2,
		MAP_FLOAT			= 3,
		MAP_FLOATARRAY		= 4,
		MAP_STRING			= 5,
		MAP_INT2DARRAY		= 6,
		MAP_STRINGARRAY		= 7,
		MAP_STRING2DARRAY	= 8,
	}
}
