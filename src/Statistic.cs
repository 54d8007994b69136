/// <summary>
/// Name and float value pair; Register sends arrays of these as "stats".
/// </summary>
public class Statistic
{
    public string name;
    public float value;
}
