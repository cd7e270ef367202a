/*
 * Turns a Unity texture into ImageData asynchronously, ready for detection.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace Alchera
{
    public interface ITextureConverter
    {
        Task<ImageData> Convert(Texture texture);
    }
}
