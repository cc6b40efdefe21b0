using System;
using System.IO;
using DalleRex.Stubs;
using Valmebex.Logger.PrimeProbe2;
using Valmebex.Measure;
using Valmebex.SerialComms;
using Valmebex.Utilities;
using Xunit;

namespace DalleRex.Tests
{
	/// <summary>
	/// The PrimeProbe 2 / PrimeMag sensor library against the simulated sensor
	/// (stubs/SimulatedPrimeProbe2.cs) on 127.0.0.1, which the settings file gives as COM8.
	/// </summary>
	[Collection("Shell")]
	public class PrimeProbeTests : IDisposable
	{
		private string m_SettingsFile = Path.Combine(ConfigFile.RoamingUserApplicationData, "Settings.xml");
		private string m_Settings;
		private SimulatedPrimeProbe2 m_Sensor;
		private PrimeProbe2Logger m_Logger;

		public PrimeProbeTests()
		{
			m_Settings = File.Exists(m_SettingsFile) ? File.ReadAllText(m_SettingsFile) : null;
			m_Sensor = new SimulatedPrimeProbe2(0, "PP2-0042", false);
			m_Sensor.Start();
			new ConfigFile().SetString("SerialComms", "COM8", "127.0.0.1:" + m_Sensor.Port);
			SerialPortSettings settings = new SerialPortSettings();
			settings.PortNumber = 8;
			m_Logger = new PrimeProbe2Logger(settings);
		}

		public void Dispose()
		{
			m_Sensor.Stop();
			if (m_Settings != null)
				File.WriteAllText(m_SettingsFile, m_Settings);
		}

		[Fact]
		public void ProgrammedSettingsReadBackEqual()
		{
			Assert.Equal(PrimeProbe2Logger.ReadBackResult.Success, m_Logger.ReadAll(null, SensorModel.pp2));
			Assert.Equal(150, m_Logger.Properties.PipeDiameter);
			PP2Properties programmed = m_Logger.Properties.Clone();
			programmed.PipeDiameter = 300;
			programmed.FlowUnits = FlowUnit.GetUnit(FlowUnit.Units.M3_H);
			programmed.FullScale = 720;
			programmed.EnergySaving = true;
			m_Logger.Properties = programmed.Clone();

			Assert.True(m_Logger.ProgramAll(null, "PP2-0042"));
			Assert.Equal(PrimeProbe2Logger.ReadBackResult.Success, m_Logger.ReadAll(null, SensorModel.pp2));
			Assert.Empty(programmed.EqualTo(m_Logger.Properties));
			Assert.Equal("300", m_Sensor.Settings["PipeDiameter"]);
		}

		[Fact]
		public void OtherSensorIsNotProgrammedNorReadAsTheModelAsked()
		{
			Assert.Equal(PrimeProbe2Logger.ReadBackResult.WrongSensor, m_Logger.ReadAll(null, SensorModel.PRIMAIR));
			m_Logger.Properties.PipeDiameter = 999;
			Assert.False(m_Logger.ProgramAll(null, "PP2-0001"));
			Assert.Equal("150", m_Sensor.Settings["PipeDiameter"]);
		}

		[Fact]
		public void FullScaleLimitFollowsPipeAndUnits()
		{
			PP2Properties properties = new PP2Properties();
			properties.PipeDiameter = 100;
			bool inLimits = true;
			// 100 mm at 5 m/s is 39.27 l/s, 141.4 m3/h.
			Assert.Equal(string.Empty, properties.FullScaleLimit.CheckLimit(39.0, ref inLimits));
			Assert.NotEqual(string.Empty, properties.FullScaleLimit.CheckLimit(40.0, ref inLimits));
			Assert.False(inLimits);
			properties.FlowUnits = FlowUnit.GetUnit(FlowUnit.Units.M3_H);
			inLimits = true;
			properties.FullScaleLimit.CheckLimit(141.0, ref inLimits);
			Assert.True(inLimits);
			properties.limitPipeDiameter.CheckLimit("abc", ref inLimits);
			Assert.False(inLimits);
		}
	}
}
