/*
 * Wraps the card's register access through the WinDriver .NET library. Initialize opens the
 * driver, scans for the first card with the fixed vendor and device IDs and opens it, returning a
 * WD status that the caller compares with CARD_OPENED. GetTime reads one register block, decodes
 * the status bits and time fields into a single reused TimeCodeInfo, and range-checks them to set
 * the validity flags. SendCardSettings writes two configuration registers. Dispose closes the
 * device and then the driver.
 */
using System;
using Jungo.wdapi_dotnet;
using PCI273_Lib;

namespace PCI273service
{
    class PCI273comm
    {
        /// <summary>
        /// Byte offsets into address space 0, read as one block by GetTime and written singly by
        /// SendCardSettings.
        /// </summary>
        const Int32 YEAR_ADDR			= 8;
        const Int32 MONTH_ADDR			= 9;
        const Int32 DAY_ADDR			= 10;
        const Int32 HOUR_ADDR			= 11;
        const Int32 MINUTE_ADDR			= 4;
        const Int32 SECOND_ADDR			= 5;
        const Int32 HUN_ADDR			= 7;
        const Int32 TENTHS_ADDR			= 6;
        const Int32 STATUS_ADDR			= 15;
        const Int32 TIMECODE_MODE_ADDR	= 3;
        const Int32 HOUR_OFFSET_ADDR	= 2;

        const int DEFAULT_SECOND_UPDATE_COUNTER = 15;

        private WDC_DEVICE m_wdcDevice;
        /// <summary>
        /// One instance serves the object's whole lifetime: GetTime overwrites and returns it, so a
        /// caller holding an earlier result sees it change.
        /// </summary>
        private TimeCodeInfo PCItime;

        public static uint CARD_OPENED = 0;

        string JUNGOTEST_DEFAULT_LICENSE_STRING = "YOUR_WINDRIVER_LICENSE_STRING";
        string JUNGOTEST_DEFAULT_DRIVER_NAME = "windrvr6";
        uint JUNGOTEST_DEFAULT_VENDOR_ID = 0x4553;
        uint JUNGOTEST_DEFAULT_DEVICE_ID = 0x273;

        public PCI273comm()
        {
            PCItime = new TimeCodeInfo();
        }

        public uint Initialize()
        {
            uint dwStatus = 0;

            // OpenDevice runs only if the driver opened and a card was found, since it uses the
            // slot that GetDevice saved.
            dwStatus = Init();
            if ((uint)WD_ERROR_CODES.WD_STATUS_SUCCESS == dwStatus) dwStatus = OpenDevice();

            return dwStatus;
        }

        public void Dispose()
        {
            uint dwStatus;

            // The device handle is released before the driver that owns it is closed.
            dwStatus = wdc_lib_decl.WDC_PciDeviceClose(m_wdcDevice.hDev);

            dwStatus = wdc_lib_decl.WDC_DriverClose();

        }

        public TimeCodeInfo GetTime()
        {
            // A single 20-byte read covers every register decoded below, so all fields come from
            // the same read.
            byte[] curTime = new byte[20];

            wdc_lib_decl.WDC_ReadAddrBlock(m_wdcDevice.hDev, 0, 0, 20, curTime,
                WDC_ADDR_MODE.WDC_MODE_8, WDC_ADDR_RW_OPTIONS.WDC_ADDR_RW_DEFAULT);

            // Status bits: 0x08 lock, 0x04 counter, 0x02 date valid, 0x01 time valid. The range
            // check below always replaces CanUpdateTime, and replaces CanUpdateDate only when the
            // year byte is not 255.
            PCItime.IsLocked = Convert.ToBoolean(curTime[STATUS_ADDR] & 0x08);   
            PCItime.IsCounter = Convert.ToBoolean(curTime[STATUS_ADDR] & 0x04);   
            PCItime.CanUpdateDate = Convert.ToBoolean(curTime[STATUS_ADDR] & 0x02);   
            PCItime.CanUpdateTime = Convert.ToBoolean(curTime[STATUS_ADDR] & 0x01);   

            PCItime.Month = curTime[MONTH_ADDR];
            PCItime.Day = curTime[DAY_ADDR];
            PCItime.Year = curTime[YEAR_ADDR];
            PCItime.Hour = curTime[HOUR_ADDR];
            PCItime.Minute = curTime[MINUTE_ADDR];
            PCItime.Second = curTime[SECOND_ADDR];

            // A year byte of 255 is treated as day-of-year form, with the month byte as hundreds
            // and the day byte as the rest: month 3 and day 65 give DOY 365. A result of 367 or
            // more clears IsDOY.
            if (PCItime.Year == 255)
            {
                PCItime.DOY = 100 * PCItime.Month + PCItime.Day;
                if ((PCItime.DOY < 0) || (PCItime.DOY >= 367))
                {
                    PCItime.IsDOY = false;
                }
                else
                {
                    PCItime.IsDOY = true;
                }
            }
            else
            {
                PCItime.IsDOY = false;
                // The year must be 0 to 99 and the month 1 to 12. The day is bounded 1 to 31 for
                // every month, not by the month's own length.
                if ((PCItime.Year > 99) || (PCItime.Month < 1) || (PCItime.Month > 12) || 
                    (PCItime.Day < 1) || (PCItime.Day > 31))
                {
                    PCItime.CanUpdateDate = false;
                }
                else
                {
                    PCItime.CanUpdateDate = true;
                }
            }

            // Requires hour 0 to 23 and minute and second 0 to 59; as bytes, the values are never
            // negative.
            if ((PCItime.Second >= 60) || (PCItime.Minute >= 60) || (PCItime.Hour > 23))
            {
                PCItime.CanUpdateTime = false;
            }
            else
            {
                PCItime.CanUpdateTime = true;
            }

            return PCItime;
        }

        private void CreateDevice(uint dwVendorId, uint dwDeviceId, WD_PCI_SLOT slot)
        {
            m_wdcDevice = new WDC_DEVICE();
            m_wdcDevice.id.pciId.dwVendorId = JUNGOTEST_DEFAULT_VENDOR_ID;
            m_wdcDevice.id.pciId.dwDeviceId = JUNGOTEST_DEFAULT_DEVICE_ID;

            m_wdcDevice.slot.pciSlot = slot;
        }

        /// <summary>
        /// Expects m_wdcDevice.slot to have been filled by GetDevice. A failing info or open call
        /// returns its WD status unchanged.
        /// </summary>
        public uint OpenDevice()
        {
            uint dwStatus;
            WD_PCI_CARD_INFO deviceInfo = new WD_PCI_CARD_INFO();

            deviceInfo.pciSlot = m_wdcDevice.slot.pciSlot;

            /* Retrieve the device's resources information */
            dwStatus = wdc_lib_decl.WDC_PciGetDeviceInfo(ref deviceInfo);

            if ((uint)WD_ERROR_CODES.WD_STATUS_SUCCESS != dwStatus)
                return dwStatus;

            /* Open a PCI device */
            dwStatus = wdc_lib_decl.WDC_PciDeviceOpen(ref m_wdcDevice, ref deviceInfo, 
                new IntPtr(), new IntPtr(), "", new IntPtr());

            if ((uint)WD_ERROR_CODES.WD_STATUS_SUCCESS != dwStatus)
            {
                return dwStatus;
            }

            if (!DeviceValidate())
            {
                dwStatus = (uint)WD_ERROR_CODES.WD_INVALID_PARAMETER;
            }
            else
            {
                return dwStatus;
            }

            if (m_wdcDevice.hDev != IntPtr.Zero)
                dwStatus = wdc_lib_decl.WDC_PciDeviceClose(m_wdcDevice.hDev);

            return dwStatus;
        }

        private bool DeviceValidate()
        {
            uint i;
            uint addrSpaceNum = m_wdcDevice.dwNumAddrSpaces;

            /* Check if all the address spaces are inactive */
            for (i = 0; i < addrSpaceNum; i++)
            {
                if (wdc_lib_decl.WDC_AddrSpaceIsActive(m_wdcDevice.hDev, i))
                    return true;
            }
            return true;
        }

        public uint Init()
        {
            uint dwStatus;

            // The kernel driver name is set before any other library call; a null result aborts
            // with an internal-error status.
            if (null == windrvr_decl.WD_DriverName(JUNGOTEST_DEFAULT_DRIVER_NAME))
            {
                return (uint)WD_ERROR_CODES.WD_SYSTEM_INTERNAL_ERROR;
            }

            dwStatus = wdc_lib_decl.WDC_SetDebugOptions(wdc_lib_consts.WDC_DBG_DEFAULT,
                null);

            if ((uint)WD_ERROR_CODES.WD_STATUS_SUCCESS != dwStatus)
                return dwStatus;

            dwStatus = wdc_lib_decl.WDC_DriverOpen(wdc_lib_consts.WDC_DRV_OPEN_DEFAULT,
                JUNGOTEST_DEFAULT_LICENSE_STRING);

            if ((uint)WD_ERROR_CODES.WD_STATUS_SUCCESS != dwStatus)
                return dwStatus;

            return GetDevice();
        }

        private uint GetDevice()
        {
            uint dwStatus;

            WDC_PCI_SCAN_RESULT scanResult = new WDC_PCI_SCAN_RESULT();

            dwStatus = wdc_lib_decl.WDC_PciScanDevices(JUNGOTEST_DEFAULT_VENDOR_ID,
                JUNGOTEST_DEFAULT_DEVICE_ID, scanResult);

            if ((uint)WD_ERROR_CODES.WD_STATUS_SUCCESS != dwStatus)
                return dwStatus;

            // If no matching card is found, the method returns WD_INVALID_PARAMETER, which the
            // caller treats as not opened.
            if (0 == scanResult.dwNumDevices)
            {
                return (uint)WD_ERROR_CODES.WD_INVALID_PARAMETER;
            }


            // Only the first card found is used, even when the scan reports several.
            for (int i = 0; i < 1; i++)
            {
                WD_PCI_SLOT slot = scanResult.deviceSlot[i];

                CreateDevice(scanResult.deviceId[i].dwVendorId,
                    scanResult.deviceId[i].dwDeviceId, slot);
            }

            return (uint)WD_ERROR_CODES.WD_STATUS_SUCCESS;

        }

        public void SendCardSettings(UnitSettings us)
        {
            Byte TimeZone;
            Byte InputTimecode;

            // Each setting goes to its own register as a single byte; Convert.ToByte throws if the
            // value does not fit in 0 to 255.
            TimeZone = Convert.ToByte(us.TimeZone);
            wdc_lib_decl.WDC_WriteAddr8(m_wdcDevice.hDev, 0, HOUR_OFFSET_ADDR, TimeZone);

            InputTimecode = Convert.ToByte(us.InputTimecode);
            wdc_lib_decl.WDC_WriteAddr8(m_wdcDevice.hDev, 0, TIMECODE_MODE_ADDR, InputTimecode);
        }
    }
}
