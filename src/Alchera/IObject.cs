/*
 * Frame callbacks: consumers take an image plus data, faces take one face, and factories create a
 * face with its GameObject.
 */
using UnityEngine;

namespace Alchera
{
    public interface IConsumer<T>
    {
        void Consume(ref ImageData image, T obj);
    }

    public interface IFace
    {
        void UseFaceData(ref ImageData image, ref FaceData face);
    }

    public interface IFaceFactory
    {
        IFace Create(out GameObject obj);
    }
}
