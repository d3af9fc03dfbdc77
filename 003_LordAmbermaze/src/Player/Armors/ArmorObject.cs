/*
 * Pickup component for a piece of armor lying in the battle area. It either builds its Armor from
 * a serialized config at durability 0 in Start or receives one through Init. It then shows the
 * piece's description and durability, and on contact with an armor adapter hands the armor over
 * and destroys itself.
 */
using LordAmbermaze.Consumables;
using LordAmbermaze.Core;
using LordAmbermaze.Player.Armors.ArmorList;
using static LordAmbermaze.Player.State.GameMaster;
using LordAmbermaze.UI.ProgressBar;
using UnityEngine;

namespace LordAmbermaze.Player.Armors
{
    public class ArmorObject : ActiveObject, IArmorObject
    {
        public Armor Armor { get; private set; }
        [SerializeField] private ArmorConfig _armorConfig;
        [SerializeField] private GameObject _descriptionPrefab;
        [SerializeField] private SpriteRenderer _dropSprite;
        private IProgressBar _progressBar;
        private SpriteRenderer _spriteRenderer;
        private ObjectDescription _armorDescription;

        private void Awake()
        {
            _spriteRenderer = GetComponentInChildren<SpriteRenderer>(true);
            // The description prefab is spawned as a child first so that the search below, which
            // includes inactive children, finds its ObjectDescription.
            var descriptionObject = GameObject.Instantiate(_descriptionPrefab, this.transform.position, Quaternion.identity, this.transform);
            _armorDescription = this.transform.GetComponentInChildren<ObjectDescription>(true);
            _progressBar = GetComponentInChildren<IProgressBar>(true);
        }

        public void Start()
        {
            // When used_id() reports true, the object is hidden and no armor is built.
            if (used_id())
            {
                this.gameObject.SetActive(false);
                return;
            }

            if (_armorConfig != null)
            {
                var armor = new Armor(_armorConfig, 0);
                Init(armor);
            }
        }

        public void Init(Armor armor)
        {
            Armor = armor;
            // A getter rather than a string, so the text is read from the current Armor each time
            // it is shown.
            _armorDescription.SetText(() => Armor.Description);
            _spriteRenderer.sprite = armor.Sprite;
            _progressBar?.Init(armor.Durability, armor.MaxDurability);
        }

        protected override void Activate(Collider2D collider)
        {
            var adapter = collider.GetComponent<IArmorAdapter>();
            if (adapter == null) return;
            // The position is passed relative to the battle transform, the same offset form that
            // ArmorCreator.Create adds back.
            adapter.TakeArmor(Armor, this.transform.position - BattleGround.BattleTransform.position);
            save_id();
            SoundManager.PlaySound(SoundType.PickArmor);
            Destroy(this.gameObject);
        }

        internal void SetDropSprite(Armor armor)
        {
            if (_dropSprite != null)
                _dropSprite.sprite = armor.Sprite;
        }

    }
}
