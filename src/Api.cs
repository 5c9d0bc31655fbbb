/*
 * Coroutines that exchange JSON with a local HTTP service on port 3333. Two of them POST data: a
 * log entry and a new whitelist entry. Three GET lists and store them in static fields of
 * ServerPatches (whitelist, groups, recipesraw). Each method yields on SendWebRequest, so the
 * caller has to drive the returned enumerator, for example with StartCoroutine. A failed GET only
 * logs an error and leaves the previously stored state as it was.
 */
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Extensions;
using Jotunn.Managers;
using Jotunn.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace renrozo
{
    internal class Api
    {
        /// <summary>
        /// Posts the caller's json string exactly as given. The request result is never checked, so
        /// the "api log" line is written whether or not the service accepted the entry.
        /// </summary>
        public static IEnumerator LogInsert(string json)
        {

            // The using block disposes the request once the coroutine resumes after the send and
            // leaves the block.
            using (UnityWebRequest request = new("http://localhost:3333/db/log/insert", "POST"))
            {


                byte[] bodyRaw = Encoding.UTF8.GetBytes(json);

                // The raw upload handler sends the UTF-8 bytes unchanged, and the Content-Type
                // header marks the body as JSON for the service.
                request.uploadHandler = new UploadHandlerRaw(bodyRaw);
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");

                yield return request.SendWebRequest();

                ZLog.Log("api log " + json);
            }
        }
        /// <summary>
        /// Packs the four arguments into a DbWhitelistNew, serializes it and posts it. The outcome
        /// is only logged and nothing is returned to the caller.
        /// </summary>
        public static IEnumerator WhitelistAuth(string steamid, string charName, int pid, int cid)
        {

            DbWhitelistNew pobj = new();
            pobj.steamid = steamid;
            pobj.charName = charName;
            pobj.cid = cid;
            pobj.pid = pid;

            string json = SimpleJson.SimpleJson.SerializeObject(
                pobj
            );
            using (UnityWebRequest request = new("http://localhost:3333/db/whitelist/new", "POST"))
            {


                byte[] bodyRaw = Encoding.UTF8.GetBytes(json);

                request.uploadHandler = new UploadHandlerRaw(bodyRaw);
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                    ZLog.Log("api whitelist sent " + charName + " " + steamid);
                else
                    ZLog.LogError("error in whitelist auth request");
            }
        }


        public static IEnumerator ServerGetWhitelist()
        {
            UnityWebRequest request = UnityWebRequest.Get("http://localhost:3333/db/whitelist/");
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                string raw = System.Text.Encoding.UTF8.GetString(request.downloadHandler.data);

                // A null result from deserialization is treated as bad JSON and leaves the current
                // whitelist unchanged.
                DbWhitelist[] obj = SimpleJson.SimpleJson.DeserializeObject<DbWhitelist[]>(raw);

                if (obj != null)
                {
                    // The list is cleared before refilling, so it is replaced, not merged. With 3
                    // entries held and 2 returned, 2 remain.
                    renrozo.Patches.ServerPatches.whitelist.Clear();
                    foreach (var x in obj)
                        renrozo.Patches.ServerPatches.whitelist.Add(x);
                }
                else
                    ZLog.LogError("error whitelist json");
            }
            else
                ZLog.LogError("error in whitelist request");
            // The request is not inside a using block, so it is disposed explicitly after either
            // branch.
            request.Dispose();
        }

        public static IEnumerator ServerGetGroups()
        {
            UnityWebRequest request = UnityWebRequest.Get("http://localhost:3333/db/groups/");
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                string raw = System.Text.Encoding.UTF8.GetString(request.downloadHandler.data);

                DbGroup[] obj = SimpleJson.SimpleJson.DeserializeObject<DbGroup[]>(raw);

                if (obj != null)
                {
                    // Groups flagged as deleted are skipped. A response of 5 groups with 2 deleted
                    // leaves 3 stored.
                    renrozo.Patches.ServerPatches.groups.Clear();
                    foreach (var x in obj)
                        if (!x.deleted)
                            renrozo.Patches.ServerPatches.groups.Add(x);
                }
                else
                    ZLog.LogError("error groups json");
            }
            else
                ZLog.LogError("error in groups request");
            request.Dispose();
        }

        public static IEnumerator ServerGetRecipes()
        {
            UnityWebRequest request = UnityWebRequest.Get("http://localhost:3333/db/recipes");
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                string raw = System.Text.Encoding.UTF8.GetString(request.downloadHandler.data);
                // Recipes are kept as the raw response text and not parsed here. The stored text
                // changes only on a successful request.
                renrozo.Patches.ServerPatches.recipesraw = raw;
            }
            else
                ZLog.LogError("error in recipes request");
            request.Dispose();
        }
    }
}
