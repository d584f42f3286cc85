/*
 * Finishes at once with both progress values at 100 and the error set to INCORRECT_DATA, without
 * any device communication.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2SeggerLib.DeviceFunctions
{
    public class CSeggerFakeDeviceRebootingDeviceFunction : CBaseDeviceFunction
    {
        public override string name
        {
            get
            {
                return "CSeggerFakeDeviceRebootingDeviceFunction";
            }
        }

        protected override void runInternal()
        {
            statusInfo.progress = 100;
            statusInfo.subFunctionProgress = 100;
            this.statusInfo.errorEnum = EDeviceFunctionErrorEnum.INCORRECT_DATA;
        }
    }
}
