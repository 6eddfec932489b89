using Newtonsoft.Json;
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Summoner
{
    public class JsonSerializer
    {
        // 将一个对象序列化成字符串
        public static string PackJson(object obj)
        {
            // Uses Json.NET's default settings, with no formatting or converters.
            string str = JsonConvert.SerializeObject(obj);
            return str;
        }

        // 将一个字符串反序列化成对象
        public static T UnpackJson<T>(string json)
        {
            T obj = JsonConvert.DeserializeObject<T>(StripComments(json));
            return obj;
        }

        /// <summary>
        /// 将一个字符串反序列化成对象
        /// </summary>
        /// <param name="json"></param>
        /// <param name="converter">可以解析 Avro 类型</param>
        /// <typeparam name="T"></typeparam>
        internal static T UnpackJson<T>(string json, JsonConverter converter)
        {
            T obj = JsonConvert.DeserializeObject<T>(StripComments(json), converter);
            return obj;
        }

        // 将一个对象序列化成文件
        public static void PackJsonToFile(string path, object obj, string name)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            string filePath = path + "/" + name + ".json";
            // FileMode.Create truncates any existing file with this name.
            using (FileStream fs = new FileStream(filePath, FileMode.Create))
            {
                StreamWriter writer = new StreamWriter(fs);
                writer.Write(PackJson(obj));
                writer.Close();
                fs.Close();
            }
        }

        // 将一个文件反序列化成对象
        public static T UnpackJsonFromFile<T>(string filePath)
        {
            var obj = default(T);
            using (FileStream fs = File.Open(filePath, FileMode.Open))
            using (StreamReader reader = new StreamReader(fs))
            {
                // The text is stripped here and again inside UnpackJson. The second pass finds
                // nothing more to remove.
                obj = UnpackJson<T>(StripComments(reader.ReadToEnd()));
            }

            return obj;
        }

        public static T UnpackJsonFromFile<T>(string path, string name)
        {
            T obj = UnpackJsonFromFile<T>(path + "/" + name + ".json");
            return obj;
        }

        // 去除json字符串里的注释
        private static string StripComments(string code)
        {
            // Group 1 matches string literals: verbatim @"...", double-quoted and single-quoted,
            // with escapes. Replacing with "$1" keeps them, while comment matches leave group 1
            // empty and are deleted. Example: "a//b" // x becomes "a//b" followed by a space.
            string re = @"(@(?:""[^""]*"")+|""(?:[^""\n\\]+|\\.)*""|'(?:[^'\n\\]+|\\.)*')|//.*|/\*(?s:.*?)\*/";
            string mat = Regex.Replace(code, re, "$1");
            return mat;
        }
    }
}
