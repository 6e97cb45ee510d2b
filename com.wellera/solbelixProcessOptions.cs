/*
 * Holds named processing options in a native object reached through a pointer handle, set and read
 * back as strings. Callers obtain it from create(), apply set() calls, and release it with
 * destroy(). String values cross the boundary as UTF-8 bytes carried one per code page 1252 char.
 * Dispose forgets the managed handle and does not release the native object.
 */
namespace com.wellera {
using System;
using System.Runtime.InteropServices;

public class solbelixProcessOptions : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal solbelixProcessOptions(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(solbelixProcessOptions obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          throw new MethodAccessException("C++ destructor does not have public access");
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public static solbelixProcessOptions create() {
    IntPtr cPtr = welleraPINVOKE.solbelixProcessOptions_create();
    // Wrappers from create() never own the native memory, so their Dispose takes the branch that
    // just zeroes the handle.
    solbelixProcessOptions ret = (cPtr == IntPtr.Zero) ? null : new solbelixProcessOptions(cPtr, false);
    return ret;
  }

  public static void destroy(solbelixProcessOptions pProcessOptions) {
    // A null argument becomes a zero handle through getCPtr, and that zero handle is what the
    // native destroy call receives.
    welleraPINVOKE.solbelixProcessOptions_destroy(solbelixProcessOptions.getCPtr(pProcessOptions));
  }

  public virtual string get(string option) {
    // The result reverses the UTF-8 conversion that set() applies, so a value comes back as written.
    string ret = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.GetEncoding(1252).GetBytes(welleraPINVOKE.solbelixProcessOptions_get(swigCPtr, option)));
    return ret;
  }

  public virtual void set(string option, string value) {
    // The option name goes out unchanged and only the value is re-encoded, so option names should
    // stay within characters that both encodings map alike.
    welleraPINVOKE.solbelixProcessOptions_set(swigCPtr, option, new string((System.Text.Encoding.GetEncoding(1252).GetChars(System.Text.Encoding.UTF8.GetBytes(value)))));
  }

}

} // namespace com.wellera
