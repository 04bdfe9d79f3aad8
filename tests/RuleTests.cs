/*
 * Checks the numeric helpers against answers known by hand: the normal distribution function,
 * random draws, sorting, interval estimates, kernel density and the likelihood.
 */
using System;
using System.Linq;
using Xunit;
using MyRNKISS;
using cmmn;
using AnalDiscriDataMCMCMono;

public unsafe class RuleTests
{
	[Fact]
	public void Ef_is_the_standard_normal_distribution_function() {
		double[] x = { 0.0, 1.96, -1.0, -5.0, 8.0 };
		double[] phi = { 0.5, 0.9750021048517795, 0.15865525393145707, 2.866515718791939e-7, 1.0 };
		for (int i = 0; i < x.Length; ++i) Assert.InRange(Module1.ef(x[i]) - phi[i], -1e-7, 1e-7);
	}

	[Fact]
	public void Fd_is_uniform_in_0_1_and_ff_normal_with_given_mean_and_sd() {
		myrn r;
		myrn* rn = Module1.ez(&r, 12345, 6789);
		double[] u = Enumerable.Range(0, 100000).Select(i => Module1.fd(rn)).ToArray();
		double[] z = Enumerable.Range(0, 100000).Select(i => Module1.ff(rn, 3.0, 2.0)).ToArray();
		Assert.True(u.Min() > 0.0 && u.Max() < 1.0);
		Assert.InRange(u.Average(), 0.495, 0.505);
		// About 10000 of the 100000 draws should fall below 0.1. The binomial sd is near 95, so
		// ±300 is roughly three sd.
		Assert.InRange(u.Count(v => v < 0.1), 9700, 10300);
		Assert.InRange(z.Average(), 2.97, 3.03);
		Assert.InRange(Math.Sqrt(z.Select(v => (v - 3.0) * (v - 3.0)).Average()), 1.97, 2.03);
	}

	[Fact]
	public void QSort_sorts_in_place_keeping_every_value() {
		var rnd = new Random(1);
		double[] d = Enumerable.Range(0, 1000).Select(i => (double)rnd.Next(50)).ToArray();
		double[] sorted = d.OrderBy(v => v).ToArray();
		// The bounds are inclusive, and only 50 possible values force many duplicates.
		fixed (double* p = d) new DrawGraph().qSort(p, 0, d.Length - 1);
		Assert.Equal(sorted, d);
	}

	[Fact]
	public void Calc_CI_gives_the_median_and_the_shortest_95_percent_interval() {
		// Squares spread out as i grows, so the median is 500² and the narrowest 95% window hugs
		// the low end, reaching 950².
		double[] d = Enumerable.Range(0, 1000).Select(i => (double)i * i).ToArray();
		double CIL, Med, CIR;
		fixed (double* p = d) new DrawGraph().calc_CI(p, 1000, &CIL, &Med, &CIR);
		Assert.Equal(250000.0, Med);
		Assert.Equal(0.5, CIL);
		Assert.Equal(902500.0, CIR);
	}

	[Fact]
	public void Est_distri_is_the_normalized_gaussian_kernel_density() {
		double[] s = { 0.0, 4.0 };
		fixed (double* p = s) {
			var ed = new EstDistri(p, 2, null, 10, 2.0, 0.0, 4.0);
			// The samples lie 0 and 4 from x = 0, which at width 2 gives z = 0 and z = 2. Their
			// kernel values are averaged over the 2 samples and divided by the width.
			Assert.InRange(ed.est_distri(0.0) - (0.3989422804 + 0.0539909665) / 4.0, -1e-9, 1e-9);
		}
	}

	[Fact]
	public void LogL_sums_log_probabilities_of_the_responses_floored_at_1e_16() {
		double[] st = { -1.0, 0.0, -100.0 };
		int[] resp = { 1, 0, 1 };
		var mc = new MCMC();
		fixed (double* s = st) fixed (int* r = resp) mc.Init(1, 2, 3, s, r, 1, 0.0, 1.0, 0.1, 0.1);
		// Response 1 at −1 gives Phi(−1) and response 0 at 0 gives 1 − Phi(0). Phi(−100) falls
		// below the floor, so it counts as 1e-16.
		Assert.InRange(mc.LogL(0.0, 1.0) - (Math.Log(0.15865525393145707) + Math.Log(0.5) + Math.Log(1e-16)), -1e-6, 1e-6);
		mc.Dispose();
	}
}
