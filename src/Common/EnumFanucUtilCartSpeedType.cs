/*
 * Enumerates speed types, each tagged by COlpUtilDescription with its display text; the valid
 * codes run from 1 to 11.
 */
using TxEuOlpUtil;

namespace TxEuFanucUtil.Common
{
    public enum EnumFanucUtilCartSpeedType
    {
        /// <summary>
        /// UNDEFINED has an empty description and the value -99999, which keeps it apart from every
        /// valid code.
        /// </summary>
        [COlpUtilDescription("")]                       UNDEFINED               = -99999,   // Undefined
        [COlpUtilDescription("Linear")]                 LINEAR                  = 1,        // Linear
        [COlpUtilDescription("Rotational")]             ROTATIONAL              = 2,        // Rotational
        [COlpUtilDescription("Linear cm/min")]          LINEAR_CM_PER_MIN       = 3,        // LINEAR_CM_PER_MIN
        [COlpUtilDescription("Linear m/min")]           LINEAR_M_PER_MIN        = 4,        // LINEAR_M_PER_MIN
        [COlpUtilDescription("Max Speed")]              MAX_SPEED               = 5,        // Max Speed
        [COlpUtilDescription("Weld Speed")]             WELD_SPEED              = 6,        // Weld Speed
        [COlpUtilDescription("Percent")]                PERCENT                 = 7,        // Percent
        [COlpUtilDescription("Time")]                   TIME                    = 8,        // Time
        [COlpUtilDescription("Register")]               REGISTER                = 9,        // Register
        /// <summary>
        /// The register variants carry the same units as LINEAR_CM_PER_MIN and LINEAR_M_PER_MIN, at
        /// 10 and 11 instead of 3 and 4.
        /// </summary>
        [COlpUtilDescription("Register cm/min")]        REGISTER_CM_PER_MIN     = 10,       // Register cm/min
        [COlpUtilDescription("Register m/min")]         REGISTER_M_PER_MIN      = 11        // Register m/min
    }
}
