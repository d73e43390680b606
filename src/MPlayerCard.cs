/*
 * Wraps one owned card record, resolving its master card and character once at construction and
 * copying the sortable numeric fields into a SortParam struct. The read-only properties return
 * those copies, so they reflect Data as it was when the object was built, while the Bonus
 * properties read Data on every call. Image paths are passed on to the card, chosen by rank, or to
 * the character, chosen by pose.
 */
using System;
using Utils;
using JSON;

public class MPlayerCard : MADataModel<MPlayerCard>
{
	public MPlayerCard(JSON.JsonParse json) : base(json)
	{
		// Card must resolve here because the following lines read Charactor, charactor_id and
		// rarity_id from it.
		Card = MCard.Get(json["card_id"].ToInt());
		Charactor = Card.Charactor;
		Utils.DateTime createdAt = Data["created_at"].ToDateTime();
		// Packs the timestamp into decimal digits laid out as YYYYMMDDhhmmss, so comparing the
		// ulong values orders cards by creation time; for example month 3 adds 300000000 and day 5
		// adds 5000000, never overlapping the year or hour digits.
		_sortParam._created_at  = ((ulong)createdAt.Year  * 10000000000);
		_sortParam._created_at += ((ulong)createdAt.Month * 100000000);
		_sortParam._created_at += ((ulong)createdAt.Day * 1000000);
		_sortParam._created_at += ((ulong)createdAt.Hour * 10000);
		_sortParam._created_at += ((ulong)createdAt.Minute * 100);
		_sortParam._created_at += ((ulong)createdAt.Second);
		_sortParam._char_id = Card.Data["charactor_id"].ToInt();
		_sortParam._vit = Data["p_vit"].ToInt();
		_sortParam._int = Data["p_int"].ToInt();
		_sortParam._chr = Data["p_chr"].ToInt();
		_sortParam._base_vit = Data["base_vit"].ToInt();
		_sortParam._base_int = Data["base_int"].ToInt();
		_sortParam._base_chr = Data["base_chr"].ToInt();
		_sortParam._rarity = Card.Data["rarity_id"].ToInt();
		_sortParam._cost = Data["cost"].ToInt();
		_sortParam._level = Data["level"].ToInt();
		_sortParam._ability_level = Data["ability_level"].ToInt();
		_sortParam._rank = Data["rank_id"].ToInt();
		_sortParam._front_ability_level = Data["front_ability_level"].ToInt();
		_sortParam._back_ability_level = Data["back_ability_level"].ToInt();
	}

	public override string Name
	{
		get {
			return Card.Name;
		}
	}

	public MCard Card {
		get; private set;
	}

	public MCharactor Charactor {
		get; private set;
	}

	public string GetImagePath(ImageSize size) {
		// Uses rank_id read from Data at call time, not the cached Rank.
		return Card.GetImagePath(size, Data["rank_id"].ToInt());
	}

	public string GetImagePathNF(ImageSize size) {
		// Draws the character's image selected by pose_id rather than the card image selected by
		// rank.
		return Charactor.GetImagePath(size, Data["pose_id"].ToInt());
	}

	public string GetThumbnailPath(ImageSize size) {
		return Card.GetThumbnailPath(size, Data["rank_id"].ToInt());
	}

	public struct SortParam {
		public ulong _created_at;
		public int _char_id;
		public int _vit;
		public int _int;
		public int _chr;
		public int _base_vit;
		public int _base_int;
		public int _base_chr;
		public int _rarity;
		public int _cost;
		public int _level;
		public int _ability_level;
		public int _rank;
		public int _front_ability_level;
		public int _back_ability_level;
	}
	public ulong Create {
		get {
			return _sortParam._created_at;
		}
	}
	public int CharaID {
		get {
			return _sortParam._char_id;
		}
	}
	public int Vit {
		get {
			return _sortParam._vit;
		}
	}
	public int Int {
		get {
			return _sortParam._int;
		}
	}
	public int Chr {
		get {
			return _sortParam._chr;
		}
	}
	public int BaseVit {
		get {
			return _sortParam._base_vit;
		}
	}
	public int BaseInt {
		get {
			return _sortParam._base_int;
		}
	}
	public int BaseChr {
		get {
			return _sortParam._base_chr;
		}
	}
	public int Rarity {
		get {
			return _sortParam._rarity;
		}
	}
	public int Cost {
		get {
			return _sortParam._cost;
		}
	}
	public int Level {
		get {
			return _sortParam._level;
		}
	}
	public int AbilityLevel {
		get {
			return _sortParam._ability_level;
		}
	}
	public int AbilityLevelFront {
		get {
			return _sortParam._front_ability_level;
		}
	}
	public int AbilityLevelBack {
		get {
			return _sortParam._back_ability_level;
		}
	}
	public int Rank {
		get {
			return _sortParam._rank;
		}
	}
	/// <summary>
	/// Public and mutable, so callers can change the values the properties above return.
	/// </summary>
	public SortParam _sortParam;
	public int BonusVit {
		get {
			// Sums the group and element bonuses from live Data; the other two bonus properties
			// follow the same pattern.
			return Data["group_bonus_vit"].ToInt() + Data["element_bonus_vit"].ToInt();
		}
	}
	public int BonusInt {
		get {
			return Data["group_bonus_int"].ToInt() + Data["element_bonus_int"].ToInt();
		}
	}
	public int BonusChr {
		get {
			return Data["group_bonus_chr"].ToInt() + Data["element_bonus_chr"].ToInt();
		}
	}
}
