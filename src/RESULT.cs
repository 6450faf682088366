/// <summary>
/// Names the two outcomes a step can end with: success or failure.
/// </summary>
public enum RESULT
{
    SUCCESS,
    FAIL
}
