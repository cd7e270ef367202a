/*
 * Detect runs on an image and returns a translator, whose Fetch yields results and may reuse an
 * earlier collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Alchera
{
    public interface ITranslator : IDisposable
    {
        IEnumerable<T> Fetch<T>(IEnumerable<T> reuse = null) where T : struct;
    }

    public interface IDetectService : IDisposable
    {
        Task<ITranslator> Detect(ref ImageData image);
    }
}
