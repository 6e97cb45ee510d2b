namespace com.wellera {

/// <summary>
/// The outcome of processing a record.
/// </summary>
public enum processStatus {
  STATUS_OK,
  STATUS_NOT_FOUND,
  STATUS_ERROR
}

} // namespace com.wellera
