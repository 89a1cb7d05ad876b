/*
 * Highlight resolver for one axis section, built on AxisValueResolver. Data values inside the
 * section's inclusive From–To range are highlighted and the rest dimmed, and the test is inverted
 * while Shift is pressed. Section and section-text items are highlighted only for this section,
 * plain axes are always dimmed, and every other item type goes to the base resolver.
 */
namespace DravoTec.NetIEClient.Internal.Highlight {
#pragma warning disable 1591

  public class AxisSectionResolver : AxisValueResolver {
    private AxisSection section;
    private double from, to;

    public override bool Equals(object obj) {
      AxisSectionResolver p = obj as AxisSectionResolver;
      return p != null && p.section == this.section;
    }
    public override int GetHashCode() {
      return section.GetHashCode();
    }

    public AxisSectionResolver(Chart chart, Axis axis, AxisSection section)
      : base(chart, axis, 0.0, HighlightCondition.GreaterThan, false) {
      // From and To are copied as doubles here, so later changes to the section's bounds don't
      // move this resolver's range.
      this.from = section.From;
      this.to = section.To;
      this.section = section;
    }

    /// <summary>
    /// Example with from 10 and to 20: value 15 is highlighted and 25 dimmed. With Shift held, 25
    /// is highlighted and 15 dimmed. Both ends count as inside.
    /// </summary>
    protected override HighlightState CheckDataValue(double value) {
      bool isInside;
      if (value >= from)
        isInside = (value <= to);
      else isInside = false;
      if (this.ShiftPressed)
        isInside = !isInside;

      if (isInside)
        return HighlightState.Highlighted;
      return HighlightState.Dimmed;
    }
    public override HighlightState GetState(HighlightType itemType, object item) {
      if (itemType == HighlightType.AxisSection || itemType == HighlightType.AxisSectionText) {
        AxisSectionTest p = (AxisSectionTest)item;
        if (p.Section == this.section)
          return HighlightState.Highlighted;
        return HighlightState.Dimmed;
      }
      else if (itemType == HighlightType.Axis) {
        return HighlightState.Dimmed;
      }
      return base.GetState(itemType, item); 
    }
  }

  /// <summary>
  /// Axis and section pair passed as the item for section and section-text highlight queries.
  /// </summary>
  public sealed class AxisSectionTest {
    private Axis axis;
    private AxisSection section;
    public AxisSectionTest(Axis axis, AxisSection section) {
      this.axis = axis;
      this.section = section;
    }

    public AxisSection Section { get{ return this.section;} }
    public Axis Axis { get { return this.axis; } }
  }
}
