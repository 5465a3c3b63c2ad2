using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.VR;

public static class SaveLoadManager
{
	//PUBLIC METHODS
	public static void SaveSystemData (GameDataManager gameDataManager)
	{
		BinaryFormatter formatter = new BinaryFormatter();
		FileStream stream = new FileStream(Application.persistentDataPath + "TTSystemSav.boi", FileMode.Create);

		TowertaleSystemData data = new TowertaleSystemData(gameDataManager);

		formatter.Serialize(stream, data);
		stream.Close();

        Debug.Log("Saved System Data");
    }

    public static TowertaleSystemData LoadSystemData (GameDataManager gameManager)
    {
        if (File.Exists(Application.persistentDataPath + "TTSystemSav.boi"))
        {
            BinaryFormatter formatter = new BinaryFormatter { Binder = new SaveDataBinder() };
            FileStream stream = new FileStream(Application.persistentDataPath + "TTSystemSav.boi", FileMode.Open);

            TowertaleSystemData data = formatter.Deserialize(stream) as TowertaleSystemData;

            stream.Close();

            return data;
        }
        else
        {
            Debug.LogError("File Does Not Exist");
            TowertaleSystemData data = new TowertaleSystemData(gameManager);
            return data;
        }
    }
	
	public static void SaveHighscores (GameDataManager gameDataManager)
	{
		BinaryFormatter formatter = new BinaryFormatter();
		FileStream stream = new FileStream(Application.persistentDataPath + "TTHscoresSav.boi", FileMode.Create);

		TowertaleScoreData data = new TowertaleScoreData(gameDataManager);

		formatter.Serialize(stream, data);
		stream.Close();

        Debug.Log("Saved Score Data");
    }

	public static TowertaleScoreData LoadHighscores (GameDataManager gameManager)
    {
        if (File.Exists(Application.persistentDataPath + "TTHscoresSav.boi"))
        {
            BinaryFormatter formatter = new BinaryFormatter { Binder = new SaveDataBinder() };
            FileStream stream = new FileStream(Application.persistentDataPath + "TTHscoresSav.boi", FileMode.Open);

            TowertaleScoreData data = formatter.Deserialize(stream) as TowertaleScoreData;

            stream.Close();

            return data;
        }
        else
        {
            Debug.LogError("File Does Not Exist");
            TowertaleScoreData data = new TowertaleScoreData(gameManager);
            return data;
        }
    }
	
	public static void SaveData (GameDataManager gameDataManager)
	{
		BinaryFormatter formatter = new BinaryFormatter();
		FileStream stream = new FileStream(Application.persistentDataPath + "TTSav" + gameDataManager.currentSaveSlot + ".boi", FileMode.Create);

		GameData data = new GameData(gameDataManager);

		formatter.Serialize(stream, data);
		stream.Close();

		Debug.Log("Saved");
	}
	
	public static GameData LoadData (GameDataManager gameManager)
	{
		if (File.Exists(Application.persistentDataPath + "TTSav" + gameManager.currentSaveSlot + ".boi"))
		{
			BinaryFormatter formatter = new BinaryFormatter { Binder = new SaveDataBinder() };
			FileStream stream = new FileStream(Application.persistentDataPath + "TTSav" + gameManager.currentSaveSlot + ".boi", FileMode.Open);

			GameData data = formatter.Deserialize(stream) as GameData;

			stream.Close();

			return data;
		}
		else
		{
			Debug.LogError("File Does Not Exist");
			GameData data = new GameData(gameManager);
			return data;
		}
	}
    
    public static GameData LoadCustomData (int saveSlot)
	{
		if (File.Exists(Application.persistentDataPath + "TTSav" + saveSlot + ".boi"))
		{
			BinaryFormatter formatter = new BinaryFormatter { Binder = new SaveDataBinder() };
			FileStream stream = new FileStream(Application.persistentDataPath + "TTSav" + saveSlot + ".boi", FileMode.Open);

			GameData data = formatter.Deserialize(stream) as GameData;

			stream.Close();

			return data;
		}
		else
		{
			Debug.LogError("File Does Not Exist");
			return new GameData(null);
		}
	}
	
	public static void DeleteData (int saveSlot)
	{
		if (File.Exists(Application.persistentDataPath + "TTSav" + saveSlot + ".boi"))
		{
			File.Delete(Application.persistentDataPath + "TTSav" + saveSlot + ".boi");
		}
	}
	
	public static void DeleteSystemData ()
	{
		if (File.Exists(Application.persistentDataPath + "TTSystemSav.boi"))
		{
			File.Delete(Application.persistentDataPath + "TTSystemSav.boi");
		}
	}
	
	//PRIVATE METHODS
	private static void RefreshEditorProjectWindow()
	{
#if UNITY_EDITOR
		UnityEditor.AssetDatabase.ImportAsset( "Assets", UnityEditor.ImportAssetOptions.ForceUpdate);
#endif
	}

	/// <summary>
	/// Lets a save file name only the types that the game writes into its save files, so a file
	/// from elsewhere cannot have other objects built while it is read.
	/// </summary>
	private sealed class SaveDataBinder : SerializationBinder
	{
		private static readonly Type[] saveTypes = { typeof(TowertaleSystemData), typeof(TowertaleScoreData), typeof(GameData),
			typeof(CharacterData), typeof(LevelData), typeof(GameDataManager.DIFFICULTY), typeof(GameDataManager.BOSSES) };

		public override Type BindToType(string assemblyName, string typeName)
		{
			foreach (Type type in saveTypes)
			{
				if (type.FullName == typeName)
				{
					return type;
				}
			}
			throw new SerializationException("Save files do not hold " + typeName);
		}
	}
}
