/*
 * Declares a parameterless delegate returning nothing, internal by default, so visible only within
 * this assembly.
 */
namespace MelroTix
{
	delegate void myMethodDelegate ();
}
