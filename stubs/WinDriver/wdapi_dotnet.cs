//**********************************************************************
// STAND-IN for Jungo WinDriver's .NET API (wdapi_dotnet), which can't *
// be had here. Only the types and members that PCI273comm calls.      *
// It simulates one PCI-273 card whose register block is the file     *
// named by the environment variable PCI273_CARD: the scan finds the   *
// card only while that file exists, a block read returns the file's   *
// bytes and WDC_WriteAddr8 writes its byte into the file.             *
//**********************************************************************
using System;
using System.IO;

namespace Jungo.wdapi_dotnet
{
    public enum WD_ERROR_CODES : uint
    {
        WD_STATUS_SUCCESS = 0,
        WD_INVALID_PARAMETER = 0x20000001,
        WD_SYSTEM_INTERNAL_ERROR = 0x20000007
    }

    public enum WDC_ADDR_MODE
    {
        WDC_MODE_8
    }

    public enum WDC_ADDR_RW_OPTIONS
    {
        WDC_ADDR_RW_DEFAULT
    }

    public struct WD_PCI_ID
    {
        public uint dwVendorId;
        public uint dwDeviceId;
    }

    public struct WD_PCI_SLOT
    {
    }

    public struct WDC_ID
    {
        public WD_PCI_ID pciId;
    }

    public struct WDC_SLOT
    {
        public WD_PCI_SLOT pciSlot;
    }

    public struct WD_PCI_CARD_INFO
    {
        public WD_PCI_SLOT pciSlot;
    }

    public struct WDC_DEVICE
    {
        public WDC_ID id;
        public WDC_SLOT slot;
        public uint dwNumAddrSpaces;
        public IntPtr hDev;
    }

    public class WDC_PCI_SCAN_RESULT
    {
        public uint dwNumDevices;
        public WD_PCI_ID[] deviceId = new WD_PCI_ID[1];
        public WD_PCI_SLOT[] deviceSlot = new WD_PCI_SLOT[1];
    }

    public static class wdc_lib_consts
    {
        public const uint WDC_DBG_DEFAULT = 0;
        public const uint WDC_DRV_OPEN_DEFAULT = 0;
    }

    public static class windrvr_decl
    {
        private static string _DriverName;

        public static string WD_DriverName(string sName)
        {
            if (sName != null)
                _DriverName = sName;
            return _DriverName;
        }
    }

    public static class wdc_lib_decl
    {
        // The simulated card: PCI-273's vendor and device ID, one address space
        private const uint CARD_VENDOR_ID = 0x4553;
        private const uint CARD_DEVICE_ID = 0x273;
        private static readonly IntPtr CARD_HANDLE = new IntPtr(0x273);

        private static bool _DeviceOpen = false;

        private static string CardFile
        {
            get { return Environment.GetEnvironmentVariable("PCI273_CARD"); }
        }

        private static bool CardPresent
        {
            get { return CardFile != null && File.Exists(CardFile); }
        }

        private static bool IsOpen(IntPtr hDev)
        {
            return _DeviceOpen && hDev == CARD_HANDLE && CardPresent;
        }

        public static uint WDC_SetDebugOptions(uint dwDbgLevel, string sDbgFile)
        {
            return 0;
        }

        public static uint WDC_DriverOpen(uint openOptions, string sLicense)
        {
            // The license is never checked and 0 is always returned; WinDriver's open can fail.
            return 0;
        }

        public static uint WDC_DriverClose()
        {
            return 0;
        }

        public static uint WDC_PciScanDevices(uint dwVendorId, uint dwDeviceId, WDC_PCI_SCAN_RESULT pPciScanResult)
        {
            pPciScanResult.dwNumDevices = 0;
            // Only the exact IDs find the card; WinDriver also takes 0 for either ID as any ID.
            if (CardPresent && dwVendorId == CARD_VENDOR_ID && dwDeviceId == CARD_DEVICE_ID)
            {
                pPciScanResult.dwNumDevices = 1;
                pPciScanResult.deviceId[0].dwVendorId = CARD_VENDOR_ID;
                pPciScanResult.deviceId[0].dwDeviceId = CARD_DEVICE_ID;
            }
            return 0;
        }

        public static uint WDC_PciGetDeviceInfo(ref WD_PCI_CARD_INFO deviceInfo)
        {
            return CardPresent ? 0 : (uint)WD_ERROR_CODES.WD_INVALID_PARAMETER;
        }

        public static uint WDC_PciDeviceOpen(ref WDC_DEVICE pDev, ref WD_PCI_CARD_INFO deviceInfo,
            IntPtr pDevCtx, IntPtr reserved, string pcKPDriverName, IntPtr pKPOpenData)
        {
            if (!CardPresent)
                return (uint)WD_ERROR_CODES.WD_INVALID_PARAMETER;

            pDev.dwNumAddrSpaces = 1;
            pDev.hDev = CARD_HANDLE;
            _DeviceOpen = true;
            return 0;
        }

        public static uint WDC_PciDeviceClose(IntPtr hDev)
        {
            if (!_DeviceOpen || hDev != CARD_HANDLE)
                return (uint)WD_ERROR_CODES.WD_INVALID_PARAMETER;

            _DeviceOpen = false;
            return 0;
        }

        public static bool WDC_AddrSpaceIsActive(IntPtr hDev, uint dwAddrSpace)
        {
            return IsOpen(hDev) && dwAddrSpace == 0;
        }

        public static uint WDC_ReadAddrBlock(IntPtr hDev, uint dwAddrSpace, ulong dwOffset, uint dwBytes,
            byte[] pData, WDC_ADDR_MODE mode, WDC_ADDR_RW_OPTIONS options)
        {
            if (!IsOpen(hDev) || dwAddrSpace != 0)
                return (uint)WD_ERROR_CODES.WD_INVALID_PARAMETER;

            using (FileStream card = new FileStream(CardFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                card.Seek((long)dwOffset, SeekOrigin.Begin);
                card.Read(pData, 0, (int)dwBytes);
            }
            return 0;
        }

        public static uint WDC_WriteAddr8(IntPtr hDev, uint dwAddrSpace, ulong dwOffset, byte val)
        {
            if (!IsOpen(hDev) || dwAddrSpace != 0)
                return (uint)WD_ERROR_CODES.WD_INVALID_PARAMETER;

            using (FileStream card = new FileStream(CardFile, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                card.Seek((long)dwOffset, SeekOrigin.Begin);
                card.WriteByte(val);
            }
            return 0;
        }
    }
}
