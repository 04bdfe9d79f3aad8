using MyRNKISS;
using cmmn;

namespace AnalDiscriDataMCMCMono
{   unsafe internal class MyClass
    {
		public static double* xLabel;
		public static int* count;
		public static int kukan;
	}
}
