using System.Collections;

/// <summary>
/// An object that Store can save: it gives its values as a list and takes them back. A class that
/// implements it needs a constructor without arguments.
/// </summary>
public interface IStorable
{
    ArrayList GetArrayList();
    void SetArrayList(ArrayList arr);
}
