/*
 * Builds one psychometric data set with a known PSE and JND, then runs the GO analysis on it once
 * through a fixture that all tests in the class share. The tests then check the results file and
 * the graph buttons against the true values. Analysis writes its results to a temp file that Line
 * reads back, and Click returns the picture shown after a button press.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using AnalDiscriDataMCMCMono;

// フォームを作るテストは同時に走らせない (Mono のファイル ダイアログは並行に作れない)
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// GO の解析: Form1 が残すのと同じ MyClass のデータで DrawGraph.Calc を一度走らせる
public unsafe class Analysis : IDisposable
{
	public const double PSE = 2.0, JND = 0.5;
	public string path = Path.GetTempFileName();
	public StreamWriter fout;
	public DrawGraph dg = new DrawGraph();

	public Analysis() {
		// 7 水準 x 8 試行、反応 1 の数は Phi((x - PSE) / JND) どおり
		MyClass.kukan = 56;
		MyClass.xLabel = (double*)Module1.@new(56 * sizeof(double));
		MyClass.count = (int*)Module1.@new(56 * sizeof(int));
		for (int i = 0; i < 56; ++i) {
			// Level i / 8 runs from 0 to 6, so x goes from 1.25 to 2.75. At x = 2.0, Phi(0) = 0.5
			// gives 4 ones out of 8 trials; at x = 1.25, round(8 × 0.067) = 1 one.
			MyClass.xLabel[i] = 1.25 + 0.25 * (i / 8);
			MyClass.count[i] = (i % 8 < Math.Round(8 * Module1.ef((MyClass.xLabel[i] - PSE) / JND))) ? 1 : 0;
		}
		fout = new StreamWriter(path);
		dg.Show();
		dg.Calc(fout);
	}

	public string[] Line(string name) {
		// The writer still holds the file open, so the reader must share ReadWrite. If several
		// lines match the prefix, the last one is used.
		using (var r = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			return r.ReadToEnd().Split('\n').Last(l => l.StartsWith(name)).Split(new[] { ' ', '\r' }, StringSplitOptions.RemoveEmptyEntries);
	}

	public Image Click(string button) {
		((Button)dg.Controls[button]).PerformClick();
		return ((PictureBox)dg.Controls["pictureBox1"]).Image;
	}

	public void Dispose() {
		dg.Dispose();
		fout.Close();
		File.Delete(path);
	}
}

public class JobTests : IClassFixture<Analysis>
{
	Analysis a;
	public JobTests(Analysis a) { this.a = a; }

	[Fact]
	public void Go_writes_PSE_and_JND_intervals_that_hold_the_true_values() {
		string[] pse = a.Line("PSE "), jnd = a.Line("JND ");
		Assert.InRange(Analysis.PSE, double.Parse(pse[2]), double.Parse(pse[3]));
		Assert.InRange(Analysis.JND, double.Parse(jnd[2]), double.Parse(jnd[3]));
	}

	[Theory]
	[InlineData("buttonPSE", "PSE", Analysis.PSE)]
	[InlineData("buttonJND", "JND", Analysis.JND)]
	public void Posterior_button_writes_the_k_width_line_and_draws(string button, string name, double truth) {
		Image before = a.Click("buttonPF");
		// A different Image object means that the button redrew the picture.
		Assert.NotSame(before, a.Click(button));
		string[] line = a.Line(name + "  k-width");
		// The estimate on the k-width line must land within 0.3 of the value the data were built
		// from.
		Assert.InRange(double.Parse(line.Last()), truth - 0.3, truth + 0.3);
	}

	[Fact]
	public void PF_button_draws_the_function() {
		Image before = a.Click("buttonPSE");
		Assert.NotSame(before, a.Click("buttonPF"));
	}
}
