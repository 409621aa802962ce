using System;
using System.Diagnostics;
using System.IO;
using Xunit;
using static galneTra.Tests.TestMachine;

namespace galneTra.Tests
{
    // VMCcom against the board stand-in (stubs/board/board.py) on a pseudo-terminal linked as ./COM1 and ./COM2
    public class VMCcomTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "vmccom-" + Guid.NewGuid().ToString("N"));
        readonly string oldDir = Environment.CurrentDirectory;
        readonly Process board;
        readonly VMCcom com;

        public VMCcomTests()
        {
            Directory.CreateDirectory(dir);
            board = StartBoard(dir);
            // Set after the board is up, since VMCcom opens the ports as ./COM1 and ./COM2 of the
            // working folder.
            Environment.CurrentDirectory = dir;
            try
            {
                if (Globals.getVMCCom() != null) Globals.getVMCCom().CommCPUEnableFlag = 0;   // an earlier test's VMCcom stays quiet
                VMCdataFile data = new VMCdataFile();
                Assert.Equal(0, data.load(Path.Combine(Repo, "src/root/calvivelData/VMCSettings.da2"), VMCdataFile.eReadOption.full));
                SetGlobal("vmcDataFile", data);
                SetGlobal("vmcStatus", new VMCstatus());
                com = new VMCcom();
                SetGlobal("vmcCom", com);
            }
            catch (Exception) { Dispose(); throw; }
        }

        public void Dispose()
        {
            // Stop accepts a null com when the constructor failed. It runs before Kill, so no tick
            // reads from a dead port.
            Stop(com);
            board.Kill();
            board.WaitForExit();
            Environment.CurrentDirectory = oldDir;
            Directory.Delete(dir, true);
        }

        // the board reports InitialCheck after power-up and after a reset U: VMCcom runs the init chain to the end each time
        [Fact]
        public void InitChain_RunsOnBoardInitialCheck_AgainAfterReset()
        {
            VMCstatus st = Globals.getVMCStatus();
            Assert.True(Pump(() => com.getRequestInitialParameterStatus() == 7 && st.VMCstate == eVMCState.Disponibile, 15000));
            Assert.StartsWith("CPU ", st.CPUVersionModules);

            // A CPU-only reset: the board reports InitialCheck again, and the chain must restart.
            com.RequestReset = eResetRequest.ONLY_CPU;
            Assert.True(Pump(() => st.VMCstate == eVMCState.InitialCheck, 5000));
            Assert.True(Pump(() => com.getRequestInitialParameterStatus() == 7 && st.VMCstate == eVMCState.Disponibile, 15000));
        }

        [Fact]
        public void VendEndsWithAuditCountersIncreased()
        {
            VMCstatus st = Globals.getVMCStatus();
            Assert.True(Pump(() => com.getRequestInitialParameterStatus() == 7 && st.VMCstate == eVMCState.Disponibile, 20000));
            // Credit is given before the selection is requested.
            Tell(board, "credit 500");

            st.InitializeSel(1);
            st.SetSelectionRequestToCPU();
            // Both states are awaited in order. Waiting only for Disponibile could pass before the
            // vend even starts.
            Assert.True(Pump(() => st.VMCstate == eVMCState.PreparazioneBevanda, 10000));
            Assert.True(Pump(() => st.VMCstate == eVMCState.Disponibile, 15000));

            com.Init_EvaDtsDaqFromCPU();
            // The file is written only once the acquisition has ended.
            Assert.True(Pump(() => !com.EvaDts_IsAcquireActive(), 10000));
            string eva = Path.Combine(dir, "Eva.txt");
            com.Eva_WriteFileFromArray(eva);
            EvaDtsFile audit = new EvaDtsFile(eva);
            Assert.Equal(EvaDtsFile.EvaDtsFileParseRes_OK, audit.EvaDtsFileParseRes);
            Assert.Equal(1u, audit.VA102_Tot_Vend_F_Num);
            Assert.Equal("1", audit.PA101_SelNum[0]);
            Assert.Equal(1u, audit.PA201_Sel_Vend_F_Num[0]);
        }
    }
}
