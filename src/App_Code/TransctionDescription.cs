/// <summary>frm_ImportEPI creates one and calls nothing on it.</summary>
public class TransctionDescription
{
}
