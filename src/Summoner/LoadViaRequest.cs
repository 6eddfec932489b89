/*
 * Runs HTTP transfers for a Unity scene through UnityWebRequest, each transfer as a coroutine that
 * yields until its request finishes and then reports through a callback. The download methods
 * fetch raw bytes, asset bundles, textures, audio clips or a sprite, and pass the decoded result
 * to the callback only when no network error occurred. The upload methods send a form, raw bytes
 * or a caller-built upload handler by POST or PUT, and always call back with true or false. Every
 * method checks isNetworkError, so an HTTP error status such as 404 still takes the success path.
 * Instance finds or creates the one component that hosts these coroutines.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Summoner
{
    public class LoadViaRequest : MonoBehaviour
    {
        /// <summary>
        /// Cached singleton reference, filled lazily by Instance and shared by all callers.
        /// </summary>
        static LoadViaRequest _instance = null;
        /// <summary>
        /// Lookup order is cache first, then any LoadViaRequest already in the scene, then a new
        /// GameObject carrying the component, so the getter never returns null. Unity's overloaded
        /// == treats a destroyed component as null, so a stale cache is looked up again.
        /// </summary>
        public static LoadViaRequest Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = GameObject.FindObjectOfType<LoadViaRequest>();
                }
                if (_instance == null)
                {
                    // Only reached when the scene holds no instance. The new object is named after
                    // the class and is not marked to survive scene loads here.
                    _instance = new GameObject("LoadViaRequest").AddComponent<LoadViaRequest>();
                }
                return _instance;
            }
        }

        /* Download functions */
        IEnumerator Get(string url, Action<byte[]> callback)
        {
            // Plain GET into a memory buffer. The using block disposes the request, and its
            // handlers, when the coroutine ends, including after yield break.
            using (UnityWebRequest request = new UnityWebRequest(url) { downloadHandler = new DownloadHandlerBuffer() })
            {
                // Suspends the coroutine until the request completes or fails.
                yield return request.Send();

                // Check for errors
                if (request.isNetworkError)
                {
                    Debug.LogWarning(
                        "Network error has occured when GET:" + url +
                        "\nHTTP Code: " + request.responseCode +
                        "\nNetwork error: " + request.error);
                    // On a network error the callback is never invoked, so callers cannot tell a
                    // failure from a request still in flight.
                    yield break;
                }

                // A successful request with no body yields null data here; callers get an empty
                // array instead, so they never receive null.
                if (request.downloadHandler.data != null)
                {
                    callback(request.downloadHandler.data);
                }
                else
                {
                    callback(new byte[0]);
                }
            }
        }

        IEnumerator GetAssetBundle(string filepath, Action<AssetBundle> callback)
        {
            // The second constructor argument is the CRC to check the bundle against; zero skips
            // that check. The same path string is passed as both request URL and handler URL.
            using (UnityWebRequest request = new UnityWebRequest(filepath) { downloadHandler = new DownloadHandlerAssetBundle(filepath, 0) })
            {
                yield return request.Send();

                // Check for errors
                if (request.isNetworkError)
                {
                    Debug.LogWarning(
                        "Get asset bundle has occured errors when get " + filepath +
                        "\nHTTP Code: " + request.responseCode +
                        "\nNetwork error: " + request.error);
                    yield break;
                }
                // GetContent extracts the loaded AssetBundle from the finished request; it is read
                // before the using block disposes the request.
                callback(DownloadHandlerAssetBundle.GetContent(request));
            }
        }

        IEnumerator GetTexture(string filepath, Action<Texture> callback)
        {
            // true asks for a readable texture, so its pixel data stays on the CPU side, for
            // example for GetPixels.
            using (UnityWebRequest request = new UnityWebRequest(filepath) { downloadHandler = new DownloadHandlerTexture(true) })
            {
                yield return request.Send();

                // Check for errors
                if (request.isNetworkError)
                {
                    Debug.LogWarning(
                        "Get texture has occured errors when get " + filepath +
                        "\nHTTP Code: " + request.responseCode +
                        "\nNetwork error: " + request.error);
                    yield break;
                }
                callback(DownloadHandlerTexture.GetContent(request));
            }
        }

        IEnumerator GetAudioClip(string filepath, AudioType audioType, Action<AudioClip> callback)
        {
            // The caller's AudioType tells the handler which decoder to use, for example
            // AudioType.WAV for a .wav file; a mismatch makes decoding fail.
            using (UnityWebRequest request = new UnityWebRequest(filepath) { downloadHandler = new DownloadHandlerAudioClip(filepath, audioType) })
            {
                yield return request.Send();

                // Check for errors
                if (request.isNetworkError)
                {
                    Debug.LogWarning(
                        "Get audio clip has occured errors when get " + filepath +
                        "\nHTTP Code: " + request.responseCode +
                        "\nNetwork error: " + request.error
                        );
                    yield break;
                }
                callback(DownloadHandlerAudioClip.GetContent(request));
            }
        }

        /// <summary>
        /// Same result as GetAssetBundle but built with the library's factory method, which sets
        /// the GET verb and the bundle handler itself.
        /// </summary>
        IEnumerator GetAssetBundleViaGetContent(string url, Action<AssetBundle> callback)
        {
            using (UnityWebRequest request = UnityWebRequest.GetAssetBundle(url))
            {
                yield return request.SendWebRequest();

                // Check for errors
                if (request.isNetworkError)
                {
                    Debug.LogWarning(
                       "Get asset bundle has occured errors when get " + url +
                       "\nHTTP Code: " + request.responseCode +
                       "\nNetwork error: " + request.error
                       );
                    yield break;
                }

                AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
                callback(bundle);
            }
        }

        IEnumerator GetTextureViaGetContent(string filepath, Action<Texture> callback)
        {
            // The factory builds a GET request with a texture download handler already attached.
            using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(filepath))
            {
                yield return request.SendWebRequest();

                // Check for errors
                if (request.isNetworkError)
                {
                    Debug.LogWarning(
                       "Get texture has occured errors when get " + filepath +
                       "\nHTTP Code: " + request.responseCode +
                       "\nNetwork error: " + request.error
                       );
                    yield break;
                }

                // The decoded Texture2D is handed on typed as Texture, matching the callback
                // signature of GetTexture.
                Texture2D downloadTexture = DownloadHandlerTexture.GetContent(request);
                callback(downloadTexture);
            }
        }

        IEnumerator GetAudioClipViaGetContent(string url, AudioType audioType, Action<AudioClip> callback)
        {
            // The factory attaches an audio handler for the given AudioType, as in GetAudioClip.
            using (UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip(url, audioType))
            {
                yield return request.SendWebRequest();

                // Check for errors
                if (request.isNetworkError)
                {
                    Debug.LogWarning(
                       "Get audio clip has occured errors when get " + url +
                       "\nHTTP Code: " + request.responseCode +
                       "\nNetwork error: " + request.error
                       );
                    yield break;
                }

                AudioClip audioClip = DownloadHandlerAudioClip.GetContent(request);
                callback(audioClip);
            }
        }


        /* Sprite Download */
        IEnumerator LoadFromWeb(string url)
        {
            // This request is not wrapped in using, so it is released by the explicit Dispose call
            // at the end.
            UnityWebRequest www = new UnityWebRequest(url);
            DownloadHandlerTexture texDl = new DownloadHandlerTexture(true);
            www.downloadHandler = texDl;
            yield return www.Send();

            if (!www.isNetworkError)
            {
                // Read from the handler kept in texDl rather than through GetContent; both refer
                // to the same handler.
                Texture2D tex = texDl.texture;
                // The rect spans the whole texture, with the pivot at the bottom-left corner and
                // one pixel per world unit. A 256x128 texture gives Rect(0,0,256,128) and a sprite
                // 256 by 128 units in size.
                Sprite spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero, 1f);
            }
            www.Dispose();
        }

        /* Download helpers and uploaders */
        IEnumerator DownloadWithCustomHanlder<T>(string url, T downloadHandler, Action<T> callback) where T : DownloadHandler
        {
            // Lets the caller pick any DownloadHandler subtype and get the same handler instance
            // back, typed, once the download ends.
            using (UnityWebRequest download = new UnityWebRequest(url))
            {
                download.downloadHandler = downloadHandler;

                yield return download.Send();

                // Check for errors
                if (download.isNetworkError)
                {
                    Debug.LogWarning(
                        "Download via custom handler has occured errors when download " + url +
                        "\nHTTP Code: " + download.responseCode +
                        "\nNetwork error: " + download.error
                        );
                    yield break;
                }
                // The as cast cannot yield null here, because the handler stored on the request is
                // the T passed in.
                callback(download.downloadHandler as T);
            }
        }

        /// <summary>
        /// Posts a prebuilt WWWForm as a raw multipart body; the callback reports only whether a
        /// network error occurred.
        /// </summary>
        IEnumerator UploadViaPost(string url, WWWForm form, Action<bool> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url))
            {
                request.method = UnityWebRequest.kHttpVerbPOST;
                // form.data already holds the encoded multipart body with its boundary markers, so
                // it is sent unchanged.
                request.uploadHandler = new UploadHandlerRaw(form.data);
                // The header must carry the same boundary string used inside form.data, or the
                // server cannot split the parts. The boundary bytes are decoded as UTF-8 to build
                // the header.
                request.SetRequestHeader("Content-Type", "multipart/form-data; boundary=" + Encoding.UTF8.GetString(form.boundary));
                // No download handler is set, so the response body is not kept.
                yield return request.SendWebRequest();

                if (request.isNetworkError)
                {
                    Debug.LogWarning(
                        "Error occured when UploadViaPost to " + url +
                        "\nHTTP Code: " + request.responseCode +
                        "\nNetwork error: " + request.error
                        );
                    callback(false);
                }
                else
                {
                    callback(true);
                }
            }
        }

        IEnumerator UploadViaPut(string url, byte[] data, Action<bool> callback)
        {
            // PUT of raw bytes. The buffer download handler keeps the response body, though only
            // success or failure reaches the callback.
            using (UnityWebRequest request = new UnityWebRequest(url)
            {
                method = UnityWebRequest.kHttpVerbPUT,
                uploadHandler = new UploadHandlerRaw(data),
                downloadHandler = new DownloadHandlerBuffer()
            })
            {
                yield return request.Send();

                // Check for errors
                if (request.isNetworkError)
                {
                    Debug.LogWarning(
                       "Error occured when UploadViaPut to " + url +
                       "\nHTTP Code: " + request.responseCode +
                       "\nNetwork error: " + request.error
                       );
                    callback(false);
                }
                else
                {
                    callback(true);
                }
            }
        }

        IEnumerator UploadForm(string filepath, List<IMultipartFormSection> formData, Action<bool> callback)
        {
            // The library builds the multipart body, boundary and Content-Type header from the
            // section list, so no header is set by hand.
            using (UnityWebRequest request = UnityWebRequest.Post(filepath, formData))
            {
                yield return request.Send();
                // Check for errors
                if (request.isNetworkError)
                {
                    Debug.LogWarning(
                       "Error occured when UploadForm to " + filepath +
                       "\nHTTP Code: " + request.responseCode +
                       "\nNetwork error: " + request.error
                       );
                    callback(false);
                }
                else
                {
                    callback(true);
                }
            }
        }

        /// <summary>
        /// POSTs the bytes as the raw body; unlike UploadViaPost, no Content-Type header is set
        /// here.
        /// </summary>
        IEnumerator UploadBytes(string filepath, byte[] data, Action<bool> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(filepath))
            {
                request.method = UnityWebRequest.kHttpVerbPOST;
                request.uploadHandler = new UploadHandlerRaw(data);

                yield return request.SendWebRequest();
                // Check for errors
                if (request.isNetworkError)
                {
                    Debug.LogWarning(
                       "Error occured when UploadBytes to " + filepath +
                       "\nHTTP Code: " + request.responseCode +
                       "\nNetwork error: " + request.error
                       );
                    callback(false);
                }
                else
                {
                    callback(true);
                }
            }
        }

        /// <summary>
        /// The body comes entirely from uploadHandler, while the form supplies only the boundary
        /// for the Content-Type header. The handler's bytes must therefore be framed with that same
        /// boundary.
        /// </summary>
        IEnumerator UploadWithCustomHandlerViaPost<T>(string url, WWWForm form, T uploadHandler, Action<bool> callback) where T : UploadHandler
        {
            using (UnityWebRequest request = new UnityWebRequest(url))
            {
                request.method = UnityWebRequest.kHttpVerbPOST;
                request.uploadHandler = uploadHandler;
                request.SetRequestHeader("Content-Type", "multipart/form-data; boundary=" + Encoding.UTF8.GetString(form.boundary));

                yield return request.SendWebRequest();

                if (request.isNetworkError)
                {
                    Debug.LogWarning(
                        "Error occured when UploadWithCustomHandlerViaPost to " + url +
                        "\nHTTP Code: " + request.responseCode +
                        "\nNetwork error: " + request.error
                        );
                    callback(false);
                }
                else
                {
                    callback(true);
                }
            }
        }
        IEnumerator UploadWithCustomHandlerViaPut<T>(string url, byte[] data, T uploadHandler, Action<bool> callback) where T : UploadHandler
        {
            // The request body is taken from uploadHandler, not from the data array, and the
            // response is buffered as in UploadViaPut.
            using (UnityWebRequest request = new UnityWebRequest(url)
            {
                method = UnityWebRequest.kHttpVerbPUT,
                uploadHandler = uploadHandler,
                downloadHandler = new DownloadHandlerBuffer()
            })
            {
                yield return request.Send();

                // Check for errors
                if (request.isNetworkError)
                {
                    Debug.LogWarning(
                       "Error occured when UploadWithCustomHandlerViaPut to " + url +
                       "\nHTTP Code: " + request.responseCode +
                       "\nNetwork error: " + request.error
                       );
                    // Reports failure only for network errors; an HTTP error response still
                    // reports true below.
                    callback(false);
                }
                else
                {
                    callback(true);
                }
            }
        }
    }

}
