namespace com.wellera {
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The match details of one result record. getMatchInfo builds it as owning; Dispose only
/// forgets the handle, and there is no finalizer.
/// </summary>
public class solbelixMatchInfo : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal solbelixMatchInfo(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(solbelixMatchInfo obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  public virtual void Dispose() {
    lock(this) {
      swigCMemOwn = false;
      swigCPtr = new HandleRef(null, IntPtr.Zero);
    }
  }

}

} // namespace com.wellera
