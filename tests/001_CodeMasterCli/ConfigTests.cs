/*
 * Checks the client configuration classes by round trip: each test initialises a config object on
 * a file under a per-instance temp folder, changes properties, saves, and reads the file back with
 * a fresh instance. The folder is removed on Dispose, so no file outlives a test. The tests also
 * pin which CommonConfig settings are kept per solution name. They also check that each switch of
 * the general settings page raises PropertyChanged under its own property name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CodeMasterCli.Model.Configs;
using Xunit;

namespace Station.Tests.CodeMasterCli
{
    public class ConfigTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format (32 hex digits, no dashes) gives each instance its own folder, and
        /// xUnit creates a new instance for every test.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "CodeMasterCliTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Not every test creates the folder, so the delete is guarded; the recursive delete
            // also removes the Configs subfolder and its xml files.
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void TheClientConfigsAreSavedAndReadBack()
        {
            // As WindowsManger.InitSysConfig/InitOthersConfig do it: Init on a file of the
            // (not yet existing) Configs folder, change, save, and a new instance reads it.
            string configs = Path.Combine(_folder, "Configs");

            TcpFilterConfig filter = new TcpFilterConfig();
            // The Configs folder does not exist yet; Init is expected to cope with that and leave
            // the defaults, 20030 for the port.
            filter.Init(Path.Combine(configs, "TcpFilterConfig.xml"));
            Assert.Equal(20030, filter.TcpServerPort);
            filter.IsTcpServerEnable = true;
            filter.TcpServerPort = 20031;
            filter.RepeatCount = 5;
            filter.RepeatTime = 60;
            // Save reports success as a bool; the second instance below only sees the new values
            // if they reached the file.
            Assert.True(filter.Save());

            TcpFilterConfig filterRead = new TcpFilterConfig();
            filterRead.Init(Path.Combine(configs, "TcpFilterConfig.xml"));
            Assert.True(filterRead.IsTcpServerEnable);
            Assert.Equal(20031, filterRead.TcpServerPort);
            Assert.Equal(5, filterRead.RepeatCount);
            Assert.Equal(60, filterRead.RepeatTime);

            OthersConfig others = new OthersConfig();
            others.Init(Path.Combine(configs, "OthersConfig.xml"));
            // There is no Save call here: the read-back below expects setting Language alone to
            // write the value.
            others.Language = 3;
            OthersConfig othersRead = new OthersConfig();
            othersRead.Init(Path.Combine(configs, "OthersConfig.xml"));
            Assert.Equal(3, othersRead.Language);
        }

        [Fact]
        public void CommonSettingsAreSharedAndSolutionSettingsAreNot()
        {
            string path = Path.Combine(_folder, "CommonParasConfig.xml");
            CommonConfig config = new CommonConfig();
            // The second argument names the solution; OutSort is kept per solution while the
            // weight settings are shared, as the asserts for SolB show.
            config.Init(path, "SolA");
            config.OutSort = true;
            config.WeightUnit = "g";
            config.WeightRate = 1000;
            Assert.True(config.Save());

            CommonConfig sameSolution = new CommonConfig();
            sameSolution.Init(path, "SolA");
            Assert.True(sameSolution.OutSort);
            Assert.Equal("g", sameSolution.WeightUnit);
            Assert.Equal(1000, sameSolution.WeightRate);

            CommonConfig otherSolution = new CommonConfig();
            otherSolution.Init(path, "SolB");
            // SolB never saved an OutSort of its own, so it reads the default false, yet it sees
            // WeightUnit "g" written under SolA.
            Assert.False(otherSolution.OutSort);
            Assert.Equal("g", otherSolution.WeightUnit);
        }

        [Fact]
        public void SavingTheRollWeightSettingsOfOneSolutionKeepsTheOthers()
        {
            string path = Path.Combine(_folder, "RollWeightConfig.xml");
            // The folder is created before Init here, while the first test relies on Init with a
            // folder that does not exist yet.
            Directory.CreateDirectory(_folder);
            RollWeightParas solA = new RollWeightParas();
            solA.Init(path, "SolA");
            solA.ComNum = 7;
            Assert.True(solA.Save());
            RollWeightParas solB = new RollWeightParas();
            solB.Init(path, "SolB");
            solB.ComNum = 8;
            // SolB saves to the same file as SolA; the read below proves that SolA's entry is kept
            // and not replaced.
            Assert.True(solB.Save());

            RollWeightParas solARead = new RollWeightParas();
            solARead.Init(path, "SolA");
            Assert.Equal(7, solARead.ComNum);
        }

        [Theory]
        [InlineData("OutSort")]
        [InlineData("OutUploadStatus")]
        [InlineData("ShowCutImage")]
        [InlineData("ShowRecognitionRate")]
        [InlineData("IsToneEnable")]
        [InlineData("ShowPackageInfo")]
        public void EachSwitchOfTheGeneralSettingsPageIsAnnouncedUnderItsOwnName(string name)
        {
            // The general settings page binds these by name, so a change must be raised under the
            // same name for the check box to follow it.
            CommonConfig config = new CommonConfig();
            List<string> raised = new List<string>();
            // Every raised name is recorded, so the assert catches a wrong name as well as extra
            // or missing notifications.
            config.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            PropertyInfo property = typeof(CommonConfig).GetProperty(name);
            // Flipping the current value makes a real change whatever the default is, in case the
            // setter only raises on a change.
            property.SetValue(config, !(bool)property.GetValue(config));
            // Exactly one event is expected, carrying exactly the toggled property's name.
            Assert.Equal(new[] { name }, raised);
        }
    }
}
