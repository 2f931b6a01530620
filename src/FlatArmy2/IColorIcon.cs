using UnityEngine;

namespace DalriVex.FlatArmy2
{
    // An item whose icon is tinted.
    public interface IColorIcon
    {
        Color Color { get; }
    }
}
