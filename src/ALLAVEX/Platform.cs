/*
 * Numbers target platforms from 1 to 6, with 0 as Default.
 */
namespace ALLAVEX
{
internal enum Platform
{
	Default =0 ,
	iOS = 1 ,
	iOS_HD = 2 ,
	Android = 3 ,
	Android_HD = 4 ,
	Facebook = 5 ,
	Amazon = 6 ,
}
}
