/*
 * Declares a sealed class whose only member is an empty public constructor.
 */
using Tecnomatix.Engineering;
namespace TxEuFanucUtil.Common
{
    public sealed class CTorronixUtilMisc
    {
        public CTorronixUtilMisc()
        {
	    }
    }
}
