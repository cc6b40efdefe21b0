using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DalleRex.PlugIn;
using DalleRex.Stubs;
using QuateNex;
using Valmebex.Logger.PrimeProbe2;
using Valmebex.Logger.PrimeProbe2.UI;
using Valmebex.Logger.PrimeProbe2.UI.Basic;
using Valmebex.Measure;
using Valmebex.SerialComms;
using Valmebex.Utilities;
using Xunit;

namespace DalleRex.Tests
{
	/// <summary>
	/// The PrimeProbe 2 / PrimeMag sensor library and its forms (017, 018) against the simulated
	/// sensor (stubs/SimulatedPrimeProbe2.cs) on 127.0.0.1, which the settings file gives as COM8;
	/// the forms are opened from the plug-in's menu in the shell and their message boxes answered.
	/// </summary>
	[Collection("Shell")]
	public class PrimeProbeTests : IDisposable
	{
		private string m_SettingsFile = Path.Combine(ConfigFile.RoamingUserApplicationData, "Settings.xml");
		private string m_Settings;
		private SimulatedPrimeProbe2 m_Sensor;
		private PrimeProbe2Logger m_Logger;
		private PrimeProbe2PlugIn m_PlugIn = new PrimeProbe2PlugIn();
		private IHostBI m_Host = Singleton.Instance.Host;
		private List<string> m_Messages = new List<string>();
		private Timer m_Answer = new Timer();

		public PrimeProbeTests()
		{
			m_Settings = File.Exists(m_SettingsFile) ? File.ReadAllText(m_SettingsFile) : null;
			Sensor(false);
			new ConfigFile().SetByte("PrimeProbe2", "Comport", 8);
			m_Logger = new PrimeProbe2Logger(new SerialPortSettings(8));
			Singleton.Instance.Plugs.Clear();
			foreach (IPlugBI plug in new IPlugBI[] { (IPlugBI)m_Host, m_PlugIn })
			{
				plug.Host = m_Host;
				m_Host.Register(plug);
			}
			Singleton.Instance.FormTop.SetupPlugInResources();
			// Presses OK on every message box, keeping its text.
			m_Answer.Interval = 50;
			m_Answer.Tick += delegate
			{
				foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList())
				{
					FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
					m_Messages.Add(text == null ? box.Text : (string)text.GetValue(box));
					box.DialogResult = DialogResult.OK;
				}
			};
			m_Answer.Start();
		}

		public void Dispose()
		{
			m_Answer.Dispose();
			foreach (Form form in Singleton.Instance.FormTop.MdiChildren)
				form.Close();
			Singleton.Instance.Plugs.Clear();
			m_Sensor.Stop();
			if (m_Settings != null)
				File.WriteAllText(m_SettingsFile, m_Settings);
		}

		private void Sensor(bool a_blnPrimeMag)
		{
			if (m_Sensor != null)
				m_Sensor.Stop();
			m_Sensor = new SimulatedPrimeProbe2(0, "PP2-0042", a_blnPrimeMag);
			m_Sensor.Start();
			new ConfigFile().SetString("SerialComms", "COM8", "127.0.0.1:" + m_Sensor.Port);
		}

		/// <summary>Clicks the PrimeProbe 2 menu's item and returns the form it opened, if any.</summary>
		private Form ClickMenu(string a_strText)
		{
			MenuItem menu = Singleton.Instance.FormTop.Menu.MenuItems.Cast<MenuItem>().Last(m => m.Text.Replace("&", "") == "PrimeProbe 2");
			menu.MenuItems.Cast<MenuItem>().Last(m => m.Text == a_strText).PerformClick();
			Pump(200);
			return Singleton.Instance.FormTop.MdiChildren.LastOrDefault();
		}

		private static void Pump(int a_intMilliseconds)
		{
			DateTime until = DateTime.Now.AddMilliseconds(a_intMilliseconds);
			while (DateTime.Now < until)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		private static T Field<T>(object a_Owner, string a_strName)
		{
			Type type = a_Owner.GetType();
			while (type.GetField(a_strName, BindingFlags.Instance | BindingFlags.NonPublic) == null)
				type = type.BaseType;
			return (T)type.GetField(a_strName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(a_Owner);
		}

		/// <summary>Runs the form's event handler as a click on its button does, then lets the posted messages land.</summary>
		private static void Click(object a_Form, string a_strHandler)
		{
			a_Form.GetType().GetMethod(a_strHandler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(a_Form, new object[] { null, EventArgs.Empty });
			Pump(500);
		}

		[Fact]
		public void BasicWizardProgramsWhatItReadsBack()
		{
			ProgramBasic form = (ProgramBasic)ClickMenu("Basic...");
			Click(form, "btnReadback_Click");
			List<Control> pages = Field<List<Control>>(form, "controls");
			PipeSettings pipe = pages.OfType<PipeSettings>().Single();
			FlowSettings flow = pages.OfType<FlowSettings>().Single();
			Assert.Equal("150", pipe.PipeDiameterBox.Text);
			Assert.Equal(new List<string>(), m_Messages);

			pipe.PipeDiameterBox.Text = "300";
			pipe.SensorInsertionCombo.SelectedIndex = 1;
			flow.UnitsCombo.SelectedValue = FlowUnit.GetUnit(FlowUnit.Units.M3_H).Name;
			flow.MaxVelocityBox.Text = "2";
			Click(form, "btnProgram_Click");
			Pump(500);

			Assert.Equal("300", m_Sensor.Settings["PipeDiameter"]);
			Assert.Equal("1", m_Sensor.Settings["InsertionPosition"]);
			Assert.Equal("1", m_Sensor.Settings["EnergySaving"]);
			Assert.Equal("4", m_Sensor.Settings["TimeConstant"]);
			// 300 mm at 2 m/s is 141.37 l/s; a 1 Hz logger counts a pulse per 141.37 litres.
			Assert.Equal(141.37, double.Parse(m_Sensor.Settings["Channel1Pulses"], System.Globalization.CultureInfo.InvariantCulture), 2);
			Assert.Equal("300", pipe.PipeDiameterBox.Text);
			Assert.Equal(FlowUnit.GetUnit(FlowUnit.Units.M3_H).Name, flow.UnitsCombo.SelectedValue);
			Assert.Contains(m_Messages, m => m.StartsWith("Successfully programmed"));
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void AdvancedPagesReadAndProgramAndShowTheProfile()
		{
			ProgramAdv form = (ProgramAdv)ClickMenu("Advanced...");
			Click(form, "btnReadback_Click");
			List<UserControl> pages = Field<List<UserControl>>(form, "usercontrols");
			Assert.Equal(new[] { "Sensor", "Scales", "Measure", "OutputsCtrl", "Display", "ProfileFactors" }, pages.Select(p => p.GetType().Name));
			TextBox diameter = pages[0].Controls.OfType<TextBox>().First();
			Assert.Equal("150", diameter.Text);

			diameter.Text = "200";
			pages[3].Controls.OfType<ComboBox>().First().SelectedIndex = 2;
			Click(form, "btnProgram_Click");
			Assert.Equal("200", m_Sensor.Settings["PipeDiameter"]);
			Assert.Equal("2", m_Sensor.Settings["Output1"]);
			Assert.Contains(m_Messages, m => m.StartsWith("Successfully programmed"));
			Assert.DoesNotContain(m_Messages, m => m.Contains("read back"));

			// A full scale beyond the flow at 5 m/s in a 200 mm pipe (157 l/s) stops programming.
			pages[1].Controls.OfType<TextBox>().First().Text = "200";
			m_Messages.Clear();
			Click(form, "btnProgram_Click");
			Assert.Equal("50", m_Sensor.Settings["FullScale"]);
			Assert.Single(m_Messages);

			Valmebex.Logger.PrimeMag.UI.ProfileGraph graph = pages[5].Controls.OfType<Valmebex.Logger.PrimeMag.UI.ProfileGraph>().Single();
			pages[5].GetType().GetMethod("AddCurrentFlow", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pages[5], null);
			double flow = graph.Values.Last();
			Assert.InRange(flow, 10, 40);
		}

		[Fact]
		public void PrimeMagPagesReadAPrimeMag()
		{
			Sensor(true);
			Valmebex.Logger.PrimeMag.UI.ProgramAdv form = (Valmebex.Logger.PrimeMag.UI.ProgramAdv)ClickMenu("PrimeMag...");
			Click(form, "btnReadback_Click");
			Assert.Equal("PrimeMag - PrimeMag 3.40", form.Text);
			Assert.Equal("150", Field<List<UserControl>>(form, "usercontrols")[0].Controls.OfType<TextBox>().First().Text);
		}

		[Fact]
		public void FullSetupReadsProgramsAndTheSensorCommandsReachIt()
		{
			PrimeProbe2Program form = (PrimeProbe2Program)ClickMenu("Full setup...");
			Assert.Equal("150", Field<TextBox>(form, "txtPipeDiameter").Text);
			// Each output list keeps its own choice: output 1 gives forward pulses, output 2 is off.
			Assert.Equal(new[] { "Forward flow pulses", "Off" }, new[] { Field<ComboBox>(form, "cmbOutput1").Text, Field<ComboBox>(form, "cmbOutput2").Text });
			Field<TextBox>(form, "txtPipeDiameter").Text = "250";
			Field<TextBox>(form, "txtVelocity").Text = "1";
			Click(form, "btnProgram_Click");
			Assert.Equal("250", m_Sensor.Settings["PipeDiameter"]);
			// 250 mm at 1 m/s is 49.09 l/s.
			Assert.StartsWith("49.087", m_Sensor.Settings["FullScale"]);
			Assert.Contains(m_Messages, m => m.StartsWith("Successfully programmed"));

			foreach (string command in new[] { "Wake Up", "Sleep", "Shipping", "Empty pipe calibration..." })
				ClickMenu(command);
			Assert.Equal(new[] { "WakeUp", "Sleep", "Shipping", "ZeroEmptyPipe" }, m_Sensor.Actions);
		}

		[Fact]
		public void ProgrammedSettingsReadBackEqual()
		{
			Assert.Equal(PrimeProbe2Logger.ReadBackResult.Success, m_Logger.ReadAll(null, SensorModel.pp2));
			PP2Properties programmed = m_Logger.Properties.Clone();
			programmed.PipeDiameter = 300;
			programmed.FlowUnits = FlowUnit.GetUnit(FlowUnit.Units.M3_H);
			programmed.FullScale = 720.125;
			programmed.AutomaticFactors = false;
			programmed.ProfileFactor = 0.95;
			programmed.MeasureProfile = MeasureProfile.GetCharacteristics()[2];
			m_Logger.Properties = programmed.Clone();

			Assert.True(m_Logger.ProgramAll(null, "PP2-0042"));
			Assert.Equal(PrimeProbe2Logger.ReadBackResult.Success, m_Logger.ReadAll(null, SensorModel.NONE));
			Assert.Empty(programmed.EqualTo(m_Logger.Properties));
			m_Sensor.Settings["TimeConstant"] = "9";
			m_Logger.ReadAll(null, SensorModel.NONE);
			Assert.Equal(PrimeProbe2Commands.Commands.TimeConstant, programmed.EqualTo(m_Logger.Properties).Single().Command);

			// Another sensor is neither read as the model asked nor programmed.
			Assert.Equal(PrimeProbe2Logger.ReadBackResult.WrongSensor, m_Logger.ReadAll(null, SensorModel.PRIMAIR));
			Assert.False(m_Logger.ProgramAll(null, "PP2-0001"));
			Assert.Equal("300", m_Sensor.Settings["PipeDiameter"]);
		}

		[Fact]
		public void UnitsFactorsAndLimits()
		{
			PP2Properties properties = new PP2Properties();
			properties.PipeDiameter = 100;
			bool inLimits = true;
			// 100 mm at 5 m/s is 39.27 l/s, 141.4 m3/h.
			Assert.Equal(string.Empty, properties.FullScaleLimit.CheckLimit(39.0, ref inLimits));
			Assert.NotEqual(string.Empty, properties.FullScaleLimit.CheckLimit(40.0, ref inLimits));
			Assert.False(inLimits);
			properties.FlowUnits = FlowUnit.GetUnit(FlowUnit.Units.M3_H);
			properties.FullScaleLimit.CheckLimit(141.0, ref inLimits);
			Assert.True(inLimits);
			properties.limitPipeDiameter.CheckLimit("abc", ref inLimits);
			Assert.False(inLimits);

			// The rod blocks more of the pipe on the centre line; typed factors hold only without automatic.
			Assert.Equal(new[] { 0.9, 0.898 }, new[] { properties.ProfileFactor, Math.Round(properties.InsertionFactor, 3) });
			properties.InsertionPosition = SensorInsertion.GetPositions()[1];
			Assert.Equal(new[] { 1.0, 0.9745 }, new[] { properties.ProfileFactor, properties.InsertionFactor });
			properties.ProfileFactor = 1.2;
			properties.AutomaticFactors = false;
			Assert.Equal(1.2, properties.ProfileFactor);

			Assert.Equal(12.5, m_Logger.UnCalculateCutOffThreshold(m_Logger.CalculateCutOffThreshold(12.5)));
			Assert.Equal(0, m_Logger.CalculateFcal(10, LoggerType.M_arLoggers.Last()));
			Assert.Equal(1, m_Logger.CalculateFcal(10, LoggerType.M_arLoggers[1]));
		}
	}
}
