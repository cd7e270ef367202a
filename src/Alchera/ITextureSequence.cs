/*
 * Camera frame source: Capture yields one texture, Repeat yields a sequence of pending textures.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Alchera
{
    public interface ITextureSequence : IDisposable
    {
        Task<Texture> Capture();

        IEnumerable<Task<Texture>> Repeat();
    }
}
