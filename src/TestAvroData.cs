/*
 * A Unity test that writes one MyTestData record to test.avro under the data path and reads it
 * back. On start it registers a label with OnGUIUtil, writes the record, and starts a coroutine
 * that loads the file through WWW, decodes the entries from memory and shows each record's text.
 * Quitting removes the label callback.
 */
using System.IO;
using Avro;
using Avro.File;
using Avro.Generic;
using Avro.Specific;
using Summoner;
using TestAvro;
using UnityEngine;

public class TestAvroData : MonoBehaviour
{
    private string _log = "";
    // Use this for initialization
    void Start ()
    {
        OnGUIUtil.AddGUI(ShowLogUI);
        // The record is written first, so the read below finds the file.
        SaveSchema();
        StartCoroutine(LoadSchemaByWWW());
    }

    private void ShowLogUI()
    {
        GUILayout.Label(_log);
    }
	
    // Update is called once per frame
    void Update () {
	
    }

    private void SaveSchema()
    {
        var data = new MyTestData();
        data.username = "Test";
        data.id = 19999;
        data.tweet = "ttttt";
        data.tweet_id = 1;

        var datumWriter = new SpecificDatumWriter<MyTestData>(data.Schema);
        var dataFileWriter = DataFileWriter<MyTestData>.OpenWriter(datumWriter, Application.dataPath + "/test.avro");
        // Close must come before the read so that the container file is complete on disk.
        dataFileWriter.Append(data);
        dataFileWriter.Close();
    }
 

    private System.Collections.IEnumerator LoadSchemaByWWW()
    {
        using (var request = new WWW("file://" + Application.dataPath + "/test.avro"))
        {
            yield return request;
            if (!string.IsNullOrEmpty(request.error))
            {
                // On a load error, the label shows the message and nothing is decoded.
                _log = "string.IsNullOrEmpty(request.error): " + request.error;
                yield break;
            }

            MemoryStream ms = new MemoryStream(request.bytes);
            // A null reader schema makes entries decode with the writer schema stored in the file.
            IFileReader<MyTestData> reader = DataFileReader<MyTestData>.OpenReader(ms, null);

            //Read all the users in the data file
            foreach (var user in reader.NextEntries)
            {
                Debug.Log(user.ToString());
                // Each entry overwrites the label, so it shows only the last record; with the
                // single record written above, that is the one shown.
                _log = user.ToString();
            }

            // Close the reader
            reader.Dispose();
        }
    }

    void OnApplicationQuit()
    {
        OnGUIUtil.RemoveGUI(ShowLogUI);
    }
}
