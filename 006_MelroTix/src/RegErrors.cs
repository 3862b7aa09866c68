/*
 * Numbered failure codes for resource and key steps; zero matches no member here.
 */
namespace MelroTix
{
	public enum RegErrors
	{
		REGERR_RESOURCES = 1,
		REGERR_CREATEKEY = 2,
		REGERR_OPENKEY = 3,
		REGERR_GETVALUE = 4
	};
}
