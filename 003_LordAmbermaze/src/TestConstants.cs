/// <summary>
/// Empty class with no members, so it holds no constants.
/// </summary>
public class TestConstants {
}
