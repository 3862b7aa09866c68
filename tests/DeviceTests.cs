using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GalmeNia;
using MelroTix;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// MelroTix's native parts through their stand-ins: the device list that a backup builds
    /// (DevClass), the engine's compression (BackupEngine) and a shell folder (shell32), each in a
    /// process started from tests/bin, where the stand-in libraries are.
    /// </summary>
    public class DeviceTests : ScratchTest
    {
        [Fact]
        public void DeviceListHoldsTheSystemVolume()
        {
            Install();
            RunChild(nameof(ListDevices));
        }

        public static void ListDevices()
        {
            RuntimeEnvironment.Initialize(new Form(), null, "BounceBack", "TALDAREN", "Skins", "BounceBack", "BBBackup");
            CMainClass main = CMainClass.GetInstance();
            new CBackupProcess(null, 0).BASE_GetDeviceList(1, 0);
            main.GetDeviceOptions();

            // "/" is the system volume C, on a disk of its own.
            CDevice system = Enumerable.Range(0, main.pDevice.nDeviceCount).Select(i => main.pDevice[i])
                .Single(device => device.szDriveLetters.Contains("C"));
            int c = system.szDriveLetters.IndexOf('C');
            Assert.Equal((ulong)new DriveInfo("/").TotalSize, system.n64DriveCapacity[c]);
            Assert.StartsWith(@"\\?\", system.pAccessString);
            Assert.NotEqual("", system.szCapacity);
            Assert.True(main.pDevice.nBackupDevCount >= 1);
        }

        [Fact]
        public void CompressedDataComesBackWhole() => RunChild(nameof(CompressAndUncompress));

        public static unsafe void CompressAndUncompress()
        {
            byte[] data = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("Files that BounceBack backs up. ", 100)));
            byte[] packed = new byte[data.Length], unpacked = new byte[data.Length];
            int packedSize, unpackedSize;
            CBBEngine engine = new CBBEngine(6, 9, true);
            fixed (byte* input = data, output = packed, back = unpacked)
            {
                Assert.Equal(0, engine.Compress(input, data.Length, output, packed.Length, &packedSize, 0, 9, false, 0, null));
                Assert.True(packedSize < data.Length / 10);
                Assert.Equal(0, engine.Uncompress(output, packedSize, back, unpacked.Length, &unpackedSize, 0, false, null));
            }
            Assert.Equal(data.Length, unpackedSize);
            Assert.Equal(data, unpacked);
        }

        [Fact]
        public void MyVideosNodeIsTheUsersVideosFolder() => RunChild(nameof(MyVideos));

        public static void MyVideos()
        {
            FSMyDocumentsNode node = new FSMyDocumentsNode("My Videos", 0, 0, 14);
            Assert.Equal(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Videos") + "\\", node.GetFilePath());
        }
    }
}
