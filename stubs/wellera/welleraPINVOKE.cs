// Stand-in for the international engine's native library, behind the com.wellera wrapper classes. Its working
// members come with the international engine ("addressing 6/8"); until then each call throws.
namespace com.wellera {
using System;
using System.Runtime.InteropServices;

internal static class welleraPINVOKE {
  private const string ISSUE = "The international engine stand-in is added by \"addressing 6/8\".";

  public static IntPtr solbelixInputRecord_create() { throw new NotImplementedException(ISSUE); }
  public static void solbelixInputRecord_destroy(HandleRef jarg1) { throw new NotImplementedException(ISSUE); }
  public static string solbelixInputRecord_get(HandleRef jarg1, string jarg2) { throw new NotImplementedException(ISSUE); }
  public static void solbelixInputRecord_set(HandleRef jarg1, string jarg2, string jarg3) { throw new NotImplementedException(ISSUE); }
  public static void solbelixInputRecord_clear(HandleRef jarg1) { throw new NotImplementedException(ISSUE); }
  public static IntPtr solbelixProcessOptions_create() { throw new NotImplementedException(ISSUE); }
  public static void solbelixProcessOptions_destroy(HandleRef jarg1) { throw new NotImplementedException(ISSUE); }
  public static string solbelixProcessOptions_get(HandleRef jarg1, string jarg2) { throw new NotImplementedException(ISSUE); }
  public static void solbelixProcessOptions_set(HandleRef jarg1, string jarg2, string jarg3) { throw new NotImplementedException(ISSUE); }
  public static IntPtr solbelixProcessResult_create() { throw new NotImplementedException(ISSUE); }
  public static void solbelixProcessResult_destroy(HandleRef jarg1) { throw new NotImplementedException(ISSUE); }
  public static int solbelixProcessResult_getStatus(HandleRef jarg1) { throw new NotImplementedException(ISSUE); }
  public static string solbelixProcessResult_getLastError(HandleRef jarg1) { throw new NotImplementedException(ISSUE); }
  public static uint solbelixProcessResult_getCount(HandleRef jarg1) { throw new NotImplementedException(ISSUE); }
  public static uint solbelixProcessResult_getFieldCount(HandleRef jarg1, uint jarg2) { throw new NotImplementedException(ISSUE); }
  public static string solbelixProcessResult_getFieldName(HandleRef jarg1, uint jarg2, uint jarg3) { throw new NotImplementedException(ISSUE); }
  public static string solbelixProcessResult_getField__SWIG_0(HandleRef jarg1, uint jarg2, uint jarg3) { throw new NotImplementedException(ISSUE); }
  public static string solbelixProcessResult_getField__SWIG_1(HandleRef jarg1, uint jarg2, string jarg3) { throw new NotImplementedException(ISSUE); }
  public static int solbelixProcessResult_getFieldStatus(HandleRef jarg1, uint jarg2, string jarg3) { throw new NotImplementedException(ISSUE); }
  public static int solbelixProcessResult_getFieldConfidence(HandleRef jarg1, uint jarg2, string jarg3) { throw new NotImplementedException(ISSUE); }
  public static string solbelixProcessResult_getFieldInfo(HandleRef jarg1, uint jarg2, string jarg3) { throw new NotImplementedException(ISSUE); }
  public static float solbelixProcessResult_getFieldMatchscore(HandleRef jarg1, uint jarg2, string jarg3) { throw new NotImplementedException(ISSUE); }
  public static IntPtr solbelixProcessResult_getMatchInfo(HandleRef jarg1, uint jarg2) { throw new NotImplementedException(ISSUE); }
  public static string solbelixProcessResult_getAccuracyCode(HandleRef jarg1) { throw new NotImplementedException(ISSUE); }
}

} // namespace com.wellera
