/// <summary>
/// Describes one item by kind and ID: the constructor looks up a unit label for the kind and, for
/// cards and treasures, loads the data model that supplies the name and description.
/// </summary>
public class Entity
{
		public int kind { get; private set;}
		public int entityID { get; private set;}
		public IDataModel entity { get; private set;}
		
		bool m_isCard = false;
		bool m_isTreasure = false;
		bool m_isSocialPoint = false;
		
		public Entity(int pKind, int pEntityID)
		{
				kind = pKind;
				entityID = pEntityID;
				
				GetText text = new GetText("entity_unit");
				unit = text[kind.ToString()].ToString(null);
				
				// Only card and treasure kinds load an entity; for points and unknown kinds entity
				// stays null, so name and description are empty, and unknown kinds set no flag.
				switch((ENTITY_TYPE)kind) {
				case ENTITY_TYPE.ENTITY_TYPE_CARD:
					m_isCard = true;
					entity = MCard.Get(entityID);
					break;
				case ENTITY_TYPE.ENTITY_TYPE_TREASURE:
					m_isTreasure = true;
					entity = MADataModel<MTreasure>.Get(entityID);
					break;
				case ENTITY_TYPE.ENTITY_TYPE_POINT:
					m_isSocialPoint = true;
					break;
				default:
					break;
				}
		}
		
		public string name {
				get { 
						if(entity != null) {
								return entity.Name;
						}
						else {
								return string.Empty; 
						}
				}
		}
		
		public string unit { get; private set;}
		
		public string description {
				get { 
					if(entity != null) {
						return entity.Description;
					}
					return string.Empty; 
				}
		}
	
		public bool isCard() {
				return m_isCard;
		}
		
		public bool isTreasure() {
				return m_isTreasure;
		}
		
		public bool isSocialPoint() {
				return m_isSocialPoint;
		}
}
