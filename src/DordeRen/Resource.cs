/*
 * Exposes the Android resource constants through this namespace's Resource class.
 */
namespace DordeRen
{
	public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant
	{
		
	}
}
