/*
 * Declares a class with only an empty public constructor.
 */
using TxEuOlpUtil;

namespace TxEuFanucUtil.Common
{
    public class CFanucUtilConst
    {
       
        public CFanucUtilConst()
        {
        }

    }
}
