/*
 * Defines three advance-motion settings, valued 0 to 2, from none to default.
 */
namespace TxEuFanucUtil.Common
{
    public enum EnumFanucUtilAdvanceMotion
    {
        NO_ADVANCE          = 0,
        ADVANCE_ONE         = 1,
        DEFAULT_ADVANCE     = 2
    }
}
