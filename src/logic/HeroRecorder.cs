/*
 * HeroRecorder keeps one ordered list of frame-stamped items (input, input cancel, action, effect,
 * speed change, points or empty) plus meta info about the stage and result, so a run can be
 * replayed. Recording subtracts the total frames spent paused from each stamp, so paused time
 * leaves no gap. Replay subtracts the same total before looking up items and refuses lookups while
 * a pause is pending. Record<T> reads with a forward-only cursor, so lookups must come in rising
 * frame order after setToStartPoint. toJson and fromJson share one layout: an info object and a
 * record array of seq, type and positional values.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LitJson;
using static logic.PortalToGame;
using logic.level;

namespace logic
{
public class HeroRecorder
{
	/// <summary>
	/// The type field, not the runtime class, decides how an item is written and how toJson casts
	/// it back.
	/// </summary>
	public class Item
	{
		public uint seq;
		public ItemType type;

		public Item(uint seq, ItemType type)
		{
			this.seq = seq;
			this.type = type;
		}

		public Item(uint seq) : this(seq, ItemType.empty)
		{

		}
	}
	public class CancelInputItem : Item
	{
		public CancelInputItem(uint seq)
            : base(seq, ItemType.cancelinput)
		{
		}
	}
	public class InputItem : Item
	{
		public bool isJump;
		public TwoWaysControllerAct.State state;
		public TwoWaysControllerAct.Dir dir;

		public InputItem(uint seq, bool isJump, TwoWaysControllerAct.State state ,TwoWaysControllerAct.Dir dir)
            : base(seq, ItemType.input)
		{
			this.isJump = isJump;
			this.state = state;
			this.dir = dir;
		}
	}
	public class ActItem : Item
	{
		public BaseHero.ActState actState;
		public int param;
		public Vector3 velocity;
		public ActItem(uint seq, BaseHero.ActState actState, int param, Vector3 velocity)
            : base(seq, ItemType.act)
		{
			this.actState = actState;
			this.param = param;
			this.velocity = velocity;
		}
	}
	public class EffectItem : Item
	{
		public string name;
		public Vector3 diff;
		public float lifetime;
		public bool follow;
		public EffectItem(uint seq, string name, Vector3 diff, float lifetime, bool follow)
            : base(seq, ItemType.effect)
		{
			this.name = name;
			this.diff = diff;
			this.lifetime = lifetime;
			this.follow = follow;
		}
	}
	public class AccXItem : Item
	{
		public float addSpeedX;

		public AccXItem(uint seq, float addSpeedX)
            : base(seq, ItemType.accx)
		{
			this.addSpeedX = addSpeedX;
		}
	}
	public class PointItem : Item
	{
		public int currentPoints;
		
		public PointItem(uint seq, int currentPoints)
            : base(seq, ItemType.point)
		{
			this.currentPoints = currentPoints;
		}
	}
	
	/// <summary>
	/// Holds items in insertion order with a read cursor; since getData only moves forward, items
	/// must be added with non-decreasing seq.
	/// </summary>
	public class Record<T> where T : HeroRecorder.Item
	{
		public List<T> record {
			get {
				return _record;
			}
		}
		private List<T> _record;
		private int _itemIndex;

		/// <summary>
		/// A new record has an empty list and its cursor at the start.
		/// </summary>
		public Record()
		{
			clear();
			setToStartPoint();
		}
		public void clear()
		{
			// clear replaces the list but leaves the cursor as it was; only setToStartPoint
			// rewinds it.
			_record = new List<T>();
		}
		public void setToStartPoint()
		{
			_itemIndex = 0;
		}

		public void addItem(T item)
		{
			_record.Add(item);
		}

		/// <summary>
		/// getData skips items older than seq, consumes an item whose seq equals it, and returns a
		/// future item without consuming it. Example: with items at 3 and 5 and the cursor at 0,
		/// getData(4) skips 3 and returns the 5 item unconsumed; getData(5) returns it again and
		/// moves past it. It returns null once the list is exhausted.
		/// </summary>
		public T getData(uint seq)
		{
			//リストが未設定
			if (_record == null)
			{
				return null;
			}
			//最終アイテムを越えてた
			if (_record.Count <= _itemIndex)
			{
				return null;
			}
			
			//seqフレームデータを一つ取る
			T item = _record[_itemIndex];

			//seqが古かったら（遅かったら）次を読む
			if (item.seq < seq)
			{
				_itemIndex ++;
				// Each stale item skipped in one call adds one level of recursion.
				return getData(seq);
			}
			//seqが一致してたらindex増やす
			if (item.seq == seq)
			{
				// When several items share a seq, each call returns the next one, so a caller
				// reads a whole frame by calling repeatedly.
				_itemIndex++;
			}
			//seq.中身が将来のデータならとりあえず返す
			return item;
		}
	}

	/// <summary>
	/// MetaInfo holds the stage identity, hash and run result; eventTitle and userName are set only
	/// for event chapters and written to JSON only when non-empty.
	/// </summary>
	public class MetaInfo
	{
		public int worldIndex;
		public int stageIndex;
		public string type; // level.StageConfig.Type
		public int hash;
		public bool complete;
		public int points;
		public int elapsedSeq;
		public string eventTitle;
		public string userName;
		
		public MetaInfo()
		{
		}
	}
	/// <summary>
	/// _seqWhenPause holds the frame after a pause began, or 0 when not paused; _totalSkippedSeq
	/// accumulates the paused frames over the whole run.
	/// </summary>
	private MetaInfo _metaInfo = new MetaInfo();
	public MetaInfo metaInfo { get { return _metaInfo; } }
	//本体
	private Record<Item> _itemRecord = new Record<Item>();
	//ポーズ処理のためのポーズした瞬間のseq
	private uint _seqWhenPause;
	//総合的に遅延したseq
	private uint _totalSkippedSeq;
	
	/// <summary>
	/// Each value matches the JSON type string of the same name and one Item class.
	/// </summary>
	public enum ItemType
	{
		empty,
		cancelinput,
		input,
		act,
		effect,
		accx,
		point,
	}
	

	public HeroRecorder()
	{
		//初期化
		clearData();
	}

	public void clearData()
	{
		// The read cursor is not reset here; setToStartPoint does that before a replay reads.
		_metaInfo = new MetaInfo();
		_itemRecord.clear();
		_seqWhenPause = 0;
		_totalSkippedSeq = 0;
	}

	public void setToStartPoint()
	{
		// Rewinds reading to the first item and drops pause offsets, keeping the items and meta
		// info.
		_itemRecord.setToStartPoint();
		_seqWhenPause = 0;
		_totalSkippedSeq = 0;
	}
	
	//メタデータを設定してください
	public void setInitialInfo(PortalToGame.Stage stage, int hash)
	{
		// For event chapters, the title joins the chapter id and stage id, and the signed-in user
		// name is kept; other chapters null both fields, so toJson leaves them out.
		_metaInfo.worldIndex = stage.chapter.index;
		_metaInfo.stageIndex = stage.index;
		if (stage.chapter.gameType == Chapter.GameType.Event)
		{
			_metaInfo.eventTitle = stage.chapter.id + stage.id;
			_metaInfo.userName = PlayerData.getGoogleUserName();
		}
		else
		{
			_metaInfo.eventTitle = null;
			_metaInfo.userName = null;
		}
		_metaInfo.type = stage.type;
		_metaInfo.hash = hash;
	}
	public void setCompleteResult(int points, int elapsedSeq)
	{
		// Points and elapsed frames are stored as given and written to JSON unchanged.
		_metaInfo.complete = true;
		_metaInfo.points = points;
		_metaInfo.elapsedSeq = elapsedSeq;
	}
	//ポーズしはじめたとき
	public void pause(uint seq)
	{
		//エラーチェックは特に必要なし、上書きするだけ
		_seqWhenPause = seq + 1;
	}
	//すでに1こスキップしている前提で、再開を宣言する
	public void resume(uint seq)
	{
		//今(=seq.再度＋1したseq)と停止していた時のseqのギャップを取って、それを累積する
		//誤差なども１コマ分として計算してしまうが、それでfps60推奨なので。
		uint diff = (seq > _seqWhenPause) ? seq - _seqWhenPause : 0;
		// Example: a pause at frame 100 stores 101; a resume at frame 130 adds 29, so a later
		// frame 140 is stamped 111. Storing seq+1 keeps a pause at frame 0 distinct from the
		// unpaused 0, and a resume at or before the stored frame adds nothing.
		_totalSkippedSeq += diff;
		// Clearing the pause lets getItemData return items again.
		_seqWhenPause = 0;
	}

	//空いた隙間にデータを追加する
	public void addEmptyData(uint seq)
	{
		//総合的にスキップしたseq分を加味して指定
		uint newseq = (seq > _totalSkippedSeq) ? seq - _totalSkippedSeq : 0;
		// Every add method stamps the same way; the result clamps at 0 when the skipped total
		// exceeds the frame, so early items can share seq 0.
		_itemRecord.addItem(new Item(newseq));
	}

	public void addCancelInputData(uint seq)
	{
		//総合的にスキップしたseq分を加味して指定
		uint newseq = (seq > _totalSkippedSeq) ? seq - _totalSkippedSeq : 0;
		_itemRecord.addItem(new CancelInputItem(newseq));
	}
	
	public void addInputData(uint seq, bool isJump, TwoWaysControllerAct.State state, TwoWaysControllerAct.Dir dir)
	{
		//総合的にスキップしたseq分を加味して指定
		uint newseq = (seq > _totalSkippedSeq) ? seq - _totalSkippedSeq : 0;
		_itemRecord.addItem(new InputItem(newseq, isJump, state, dir));
	}
	public void addActData(uint seq, BaseHero.ActState actState, int param, Vector3 velocity)
	{
		//総合的にスキップしたseq分を加味して指定
		uint newseq = (seq > _totalSkippedSeq) ? seq - _totalSkippedSeq : 0;
		_itemRecord.addItem(new ActItem(newseq, actState, param, velocity));
	}

	public void addEffectData(uint seq, string name, Vector3 diff, float lifetime, bool follow)
	{
		//総合的にスキップしたseq分を加味して指定
		uint newseq = (seq > _totalSkippedSeq) ? seq - _totalSkippedSeq : 0;
		_itemRecord.addItem(new EffectItem(newseq, name, diff, lifetime, follow));
	}
	
	public void addAccXData(uint seq, float addSpeedX)
	{
		//総合的にスキップしたseq分を加味して指定
		uint newseq = (seq > _totalSkippedSeq) ? seq - _totalSkippedSeq : 0;
		_itemRecord.addItem(new AccXItem(newseq, addSpeedX));
	}
	public void addPointData(uint seq, int currentPoints)
	{
		//総合的にスキップしたseq分を加味して指定
		uint newseq = (seq > _totalSkippedSeq) ? seq - _totalSkippedSeq : 0;
		_itemRecord.addItem(new PointItem(newseq, currentPoints));
	}

	public Item getItemData(uint seq, out int error)
	{
		// error is 1 while a pause is pending and 0 otherwise; a null item with error 0 means no
		// item remains.
		error = 0;
		//現在ポーズ中
		if (_seqWhenPause > 0)
		{
			error = 1;
			return null;
		}
		//総合的にスキップしたseq分を加味して指定、
		//指定seqが過去のものに繰り下がる
		uint newseq = (seq > _totalSkippedSeq) ? seq - _totalSkippedSeq : 0;
		// With 29 frames skipped, frame 140 reads items stamped 111; the forward-only cursor means
		// frames must be asked for in rising order.
		Item item = _itemRecord.getData(newseq);
		return item;
	}

	public uint getTotalSkippedSeq()
	{
		// Adding this value to a recorded stamp gives the live frame it was replayed at.
		return _totalSkippedSeq;
	}

	//------------
	//Json化
	//エンコードデコードはなく、直接アクセス
	//------------
	public string toJson()
	{
		// Info is written first, then one object per item in list order; each values array is
		// positional and matches the order fromJson reads.
		StringBuilder sb = new StringBuilder();
		JsonWriter w = new JsonWriter(sb);

		w.WriteObjectStart();
		//info
		w.WritePropertyName("info");
		w.WriteObjectStart();
			w.WritePropertyName("worldIndex");
			w.Write(_metaInfo.worldIndex);
			w.WritePropertyName("stageIndex");
			w.Write(_metaInfo.stageIndex);
			
			w.WritePropertyName("type");
			w.Write(_metaInfo.type);
			w.WritePropertyName("hash");
			w.Write(_metaInfo.hash);
			
			w.WritePropertyName("complete");
			w.Write(_metaInfo.complete);
			w.WritePropertyName("points");
			w.Write(_metaInfo.points);
			w.WritePropertyName("elapsedSeq");
			w.Write(_metaInfo.elapsedSeq);

			//独自イベント
			if (string.IsNullOrEmpty(_metaInfo.eventTitle) == false)
			{
				w.WritePropertyName("eventTitle");
				w.Write(_metaInfo.eventTitle);
			}

			//サインイン処理してた時、googleログインによりユーザー名が取れてたら
			if (string.IsNullOrEmpty(_metaInfo.userName) == false)
			{
				w.WritePropertyName("userName");
				w.Write(_metaInfo.userName);
			}
		w.WriteObjectEnd();
		//record
		w.WritePropertyName("record");
		w.WriteArrayStart();
		
		for (int i = 0; i < _itemRecord.record.Count; i ++)
		{
			Item item = _itemRecord.record[i];

			w.WriteObjectStart();
			w.WritePropertyName("seq");
			w.Write(item.seq);

			//empty
			if (item.type == ItemType.empty)
			{
				w.WritePropertyName("type");
				w.Write("empty");
			}
			//cancelinput
			else
			if (item.type == ItemType.cancelinput)
			{
				w.WritePropertyName("type");
				w.Write("cancelinput");
			}
			//input
			if (item.type == ItemType.input)
			{
				w.WritePropertyName("type");
				w.Write("input");
				w.WritePropertyName("values");
				w.WriteArrayStart();
				
				// The as-cast relies on type matching the runtime class, which the add methods and
				// fromJson always pair.
				InputItem it = item as InputItem;
				w.Write(it.isJump);
				w.Write((int)it.state);
				w.Write((int)it.dir);

				w.WriteArrayEnd();
			}
			//act
			else
			if (item.type == ItemType.act)
			{
				w.WritePropertyName("type");
				w.Write("act");
				w.WritePropertyName("values");
				w.WriteArrayStart();
				
				ActItem it = item as ActItem;
				w.Write((int)it.actState);
				w.Write(it.param);
				// The vector is written as three separate numbers in x, y, z order.
				w.Write((double)it.velocity.x);
				w.Write((double)it.velocity.y);
				w.Write((double)it.velocity.z);

				w.WriteArrayEnd();
			}
			//effect
			if (item.type == ItemType.effect)
			{
				w.WritePropertyName("type");
				w.Write("effect");
				w.WritePropertyName("values");
				w.WriteArrayStart();
				
				EffectItem it = item as EffectItem;
				// Effect values are ordered name, offset x, y, z, lifetime, follow.
				w.Write(it.name);
				w.Write((double)it.diff.x);
				w.Write((double)it.diff.y);
				w.Write((double)it.diff.z);
				w.Write((double)it.lifetime);
				w.Write(it.follow);
				
				w.WriteArrayEnd();
			}
			//accx
			if (item.type == ItemType.accx)
			{
				w.WritePropertyName("type");
				w.Write("accx");
				w.WritePropertyName("values");
				w.WriteArrayStart();
				
				AccXItem it = item as AccXItem;
				w.Write((double)it.addSpeedX);

				w.WriteArrayEnd();
			}
			//point
			if (item.type == ItemType.point)
			{
				w.WritePropertyName("type");
				w.Write("point");
				w.WritePropertyName("values");
				w.WriteArrayStart();
				
				PointItem it = item as PointItem;
				w.Write(it.currentPoints);
				
				w.WriteArrayEnd();
			}
			
			w.WriteObjectEnd();
		}
		
		w.WriteArrayEnd();
		
		w.WriteObjectEnd();
		
		return sb.ToString();
	}

	public bool fromJson(TextAsset jsonText)
	{
		// A null asset fails; otherwise its text is parsed by the string overload.
		if (jsonText == null) return false;
		return fromJson(jsonText.ToString());
	}
	
	public bool fromJson(string json)
	{
		JsonReader r = new JsonReader(json);
		JsonData objects = JsonMapper.ToObject(r);
		
		//エラー処理
		if (objects == null) return false;
		
		// Existing data stays untouched when either key is missing; it is cleared only after both
		// are found.
		if (objects.Keys.Contains("info") == false) return false;
		if (objects.Keys.Contains("record") == false) return false;
		
		JsonData info = objects["info"];
		JsonData record = objects["record"];
		
		//とりあえずクリア
		clearData();
		_metaInfo.worldIndex = (int)info["worldIndex"];
		_metaInfo.stageIndex = (int)info["stageIndex"];
		
		_metaInfo.type = (string)info["type"];
		_metaInfo.hash = (int)info["hash"];
		
		_metaInfo.complete = (bool)info["complete"];
		_metaInfo.points = (int)info["points"];
		_metaInfo.elapsedSeq = (int)info["elapsedSeq"];
		
		// Missing optional keys fall back to null, matching how toJson omits empty ones.
		if (info.Keys.Contains("eventTitle"))
		{
			_metaInfo.eventTitle = (string)info["eventTitle"];
		}
		else
		{
			_metaInfo.eventTitle = null;
		}

		if (info.Keys.Contains("userName"))
		{
			_metaInfo.userName = (string)info["userName"];
		}
		else
		{
			_metaInfo.userName = null;
		}
		
		//基本的なところにJSONの情報を転記していく
		for (int i = 0; i < record.Count; i ++)
		{
			JsonData item = record[i];
			// JsonData converts explicitly to int but not to uint, so seq is read as int and then
			// narrowed.
			uint seq = (uint)(int)item["seq"];

			string type = (string)item["type"];

			// Unknown type strings are skipped without error.
			switch (type)
			{
			//空っぽ
			case "empty":
				_itemRecord.addItem(new Item(seq));
				break;
			//cancelinput
			case "cancelinput":
				_itemRecord.addItem(new CancelInputItem(seq));
				break;
			//ジャンプ
			case "input":
				JsonData j_input = item["values"];
				_itemRecord.addItem(
					new InputItem(seq,
						(bool)j_input[0],
						(TwoWaysControllerAct.State)(int)j_input[1],
						(TwoWaysControllerAct.Dir)(int)j_input[2]));
				break;
			//act
			case "act":
				JsonData j_act = item["values"];
				_itemRecord.addItem(
					new ActItem(seq,
						(BaseHero.ActState)(int)j_act[0],
						(int)j_act[1],
						new Vector3((float)(double)j_act[2], (float)(double)j_act[3], (float)(double)j_act[4])));
				break;
			//effect
			case "effect":
				JsonData j_effect = item["values"];
				_itemRecord.addItem(
					new EffectItem(seq, 
						(string)j_effect[0],
						new Vector3((float)(double)j_effect[1], (float)(double)j_effect[2], (float)(double)j_effect[3]),
						(float)(double)j_effect[4],
						(bool)j_effect[5]));
				break;
			//スピード変化
			case "accx":
				JsonData j_accel = item["values"];
				_itemRecord.addItem(
					new AccXItem(seq,
						(float)(double)j_accel[0]));
				break;
			//points
			case "point":
				JsonData j_point = item["values"];
				_itemRecord.addItem(
					new PointItem(seq,
						(int)j_point[0]));
				break;
			}
		}
		
		return true;
	}
}
}
