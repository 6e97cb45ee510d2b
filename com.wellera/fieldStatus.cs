namespace com.wellera {

/// <summary>
/// What processing did to one field.
/// </summary>
public enum fieldStatus {
  FIELD_UNCHANGED,
  FIELD_VERIFIED,
  FIELD_CORRECTED,
  FIELD_ADDED,
  FIELD_NOT_FOUND
}

} // namespace com.wellera
