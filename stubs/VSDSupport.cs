// Stand-in for VSDSupport, the maker's support library, which can't be had: the effect library's type alone.
namespace VSDSupport
{
	public class EffectLibrary
	{
	}
}
