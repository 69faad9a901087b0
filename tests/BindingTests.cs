// Tests of the data binding kit: Text and Slider binders, repeaters, and a scene's SceneData reaching the binders.
using System.Linq;
using Core;
using Core.Binder;
using Core.Binding;
using Core.Repeater;
using Core.Selector;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class BindingTests
    {
        /// <summary>
        /// A test element that can be both sorted and filtered: sort key 0 orders by Rank, any
        /// other key by the character code of Name's first letter, and Filter keeps a card only
        /// when Kind equals the key. Under a non-zero sort key Name must hold at least one
        /// character, since Name[0] is read.
        /// </summary>
        class Card : ISortable, IFilterable
        {
            public string Name;
            public int Rank, Kind;
            public long SortOrder(int key) => key == 0 ? Rank : Name[0];
            public bool Filter(int key) => Kind == key;
        }

        /// <summary>
        /// Only Name is set, so Rank and Kind stay 0; under sort key 1 such cards order by first
        /// letter, which the sort test relies on.
        /// </summary>
        static Card[] Cards(params string[] names) => names.Select(n => new Card { Name = n }).ToArray();

        /// <summary>
        /// Every test calls this first: the world starts on the "Game" scene and all bindings are
        /// cleared afterwards, so values set by an earlier test cannot reach this test's binders.
        /// </summary>
        static void Begin()
        {
            World.Start("Game");
            DataBinding.CleanAll();
        }

        /// <summary>A T on a new object, its serialized fields set before it wakes, as a scene file holds it.</summary>
        static T Make<T>(params (string field, object value)[] fields) where T : Component
        {
            // The object is made inactive here and activated only at the end, since AddComponent
            // on an active object would wake the component before its fields are written.
            var go = Build.Obj(typeof(T).Name, null, false);
            var component = go.AddComponent<T>();
            // Fields are written by name in the order given, private serialized ones such as
            // "_value" included.
            foreach (var (field, value) in fields) GameSceneBuilder.Set(component, field, value);
            go.SetActive(true);
            return component;
        }

        /// <summary>An item showing its element's Name, selectable.</summary>
        static RepeatItem ItemPrefab() => Build.Prefab(() =>
        {
            var item = Build.Obj<RepeatItem>("Item");
            item.gameObject.AddComponent<SelectItem>();
            // The "@." prefix binds relative to the item's own array element, so each copy of the
            // prefab shows its own card's Name; the SelectItem added above is what the repeater
            // test toggles.
            Build.Obj<ValueBinder>("Label", item.transform).Value = "@.Name";
            return item.gameObject;
        }).GetComponent<RepeatItem>();

        /// <summary>
        /// Texts are read in hierarchy order, so the result checks the displayed order as well as
        /// the names.
        /// </summary>
        static string[] Shown(Component repeater) => repeater.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

        [Fact]
        public void TextShowsBoundValueThroughFilterAndFollowsChanges()
        {
            Begin();
            // The filter is registered by name before the binder that names it is made; "Pyon"
            // passes through it as "PYON!".
            ValueBinder.RegisterFilter("shout", s => s.ToUpper() + "!");
            DataBinding.Set("Player", new Card { Name = "Pyon", Rank = 2 });
            var name = Make<ValueBinder>(("_value", "Player.Name"), ("_filter", "shout"));
            var rank = Make<ValueBinder>(("_value", "Player.Rank"));
            // Binders here are read after two frames, while the repeater tests below give three.
            Host.Step(2);
            Assert.Equal(("PYON!", "2"), (name.GetComponent<Text>().text, rank.GetComponent<Text>().text));

            // Writing one member path marks only binders on that path: the Rank binder shares the
            // Player object but stays clean, while the Name binder updates after stepping.
            DataBinding.SetValue("Player.Name", "Mofu", null);
            Assert.False(rank.Dirty); // a sibling's change leaves it alone
            Host.Step(2);
            Assert.Equal("MOFU!", name.GetComponent<Text>().text);

            // Replacing the whole Player object refreshes both binders, each from the new card's
            // member.
            DataBinding.Set("Player", new Card { Name = "Kuro", Rank = 5 });
            Host.Step(2);
            Assert.Equal(("KURO!", "5"), (name.GetComponent<Text>().text, rank.GetComponent<Text>().text));
            World.NoErrors();
        }

        [Fact]
        public void PathsReachMembersKeysAndElementsAndConvertOrDefault()
        {
            Begin();
            var info = new SceneData { { "Count", 2 } };
            DataBinding.Set("Deck", new { Cards = Cards("A", "B"), Info = info });
            // A path walks members, SceneData keys and array indexes alike; the int 2 under
            // "Count" comes back converted to 2f.
            Assert.Equal("B", DataBinding.GetValue<string>("Deck.Cards[1].Name", null));
            Assert.Equal(2f, DataBinding.GetValue<float>("Deck.Info.Count", null));
            // An index past the end gives the type's default rather than throwing, null for
            // string; "A", which can't become an int, likewise gives 0.
            Assert.Null(DataBinding.GetValue<string>("Deck.Cards[2].Name", null));
            Assert.Equal(0, DataBinding.GetValue<int>("Deck.Cards[0].Name", null));

            DataBinding.SetValue("Deck.Cards[0]", new Card { Name = "C" }, null);
            // The 3.0f is stored in the key's existing int type, and the index path above replaces
            // the whole array element.
            DataBinding.SetValue("Deck.Info.Count", 3.0f, null);
            Assert.Equal("C", DataBinding.GetValue<string>("Deck.Cards[0].Name", null));
            Assert.Equal(3, info.Get<int>("Count")); // a key keeps its type
        }

        [Fact]
        public void SliderTakesBoundRangeAndValueAndWritesChangesBack()
        {
            Begin();
            var volume = new SceneData { { "Min", 1 }, { "Max", 10 }, { "Level", 4 } };
            DataBinding.Set("Volume", volume);
            // All three slider properties bind to int keys of one SceneData and arrive as the
            // floats 1, 10 and 4.
            var slider = Make<SliderBinder>(("_minValue", "Volume.Min"), ("_maxValue", "Volume.Max"), ("_value", "Volume.Level")).Slider;
            Host.Step(2);
            Assert.Equal((1f, 10f, 4f), (slider.minValue, slider.maxValue, slider.value));
            Assert.Equal(4, volume.Get<int>("Level"));

            // Moving the slider writes back at once, with no frame step, and the value lands in
            // Level as the int 7.
            slider.value = 7;
            Assert.Equal(7, volume.Get<int>("Level"));

            // Lowering Max below the current 7 clamps the slider to 5, and the clamped value is
            // written back to Level as well.
            DataBinding.SetValue("Volume.Max", 5, null);
            Host.Step(2);
            Assert.Equal((5f, 5f), (slider.maxValue, slider.value));
            Assert.Equal(5, volume.Get<int>("Level"));
            World.NoErrors();
        }

        [Fact]
        public void RepeaterReusesItemsWhenTheArrayShrinksAndGrows()
        {
            Begin();
            DataBinding.Set("Cards", Cards("A", "B", "C"));
            var repeater = Make<Repeater>(("Target", "Cards"), ("Prefab", ItemPrefab()));
            Host.Step(3);
            Assert.Equal(new[] { "A", "B", "C" }, Shown(repeater));

            // The first item is selected before the array shrinks, so the test can see that a
            // reused item has its selection cleared.
            var first = repeater.transform.GetChild(0).gameObject;
            first.GetComponent<SelectItem>().Selected = true;
            // Shrinking to one card keeps the same first child and removes the other two; growing
            // to two again still reuses that child.
            DataBinding.Set("Cards", Cards("D"));
            Host.Step(3);
            Assert.Equal(new[] { "D" }, Shown(repeater));
            Assert.Equal(1, repeater.transform.childCount);
            Assert.Same(first, repeater.transform.GetChild(0).gameObject);
            Assert.False(first.GetComponent<SelectItem>().Selected);

            DataBinding.Set("Cards", Cards("E", "F"));
            Host.Step(3);
            Assert.Equal(new[] { "E", "F" }, Shown(repeater));
            Assert.Same(first, repeater.transform.GetChild(0).gameObject);
            World.NoErrors();
        }

        [Fact]
        public void SortableRepeaterSortsByKeyAndDirectionAndFilters()
        {
            Begin();
            // Order, Direction and Kind are plain bound values the repeater reads by path; no card
            // has Kind -1, yet all are shown, so -1 leaves the array unfiltered.
            DataBinding.Set("Order", 0);
            DataBinding.Set("Direction", 0);
            DataBinding.Set("Kind", -1);
            DataBinding.Set("Cards", new[]
            {
                new Card { Name = "Pyon", Rank = 2, Kind = 1 }, new Card { Name = "Mofu", Rank = 3, Kind = 2 },
                new Card { Name = "Kuro", Rank = 1, Kind = 1 },
            });
            var repeater = Make<SortableRepeater>(("Target", "Cards"), ("Prefab", ItemPrefab()), ("OrderBy", "Order"),
                ("OrderDirection", "Direction"), ("FilterBy", "Kind"));
            Host.Step(3);
            // Key 0 sorts by Rank and direction 0 is descending: Mofu 3, Pyon 2, Kuro 1.
            Assert.Equal(new[] { "Mofu", "Pyon", "Kuro" }, Shown(repeater));

            DataBinding.Set("Direction", 1);
            Host.Step(3);
            // Direction 1 turns it to ascending Rank: Kuro 1, Pyon 2, Mofu 3.
            Assert.Equal(new[] { "Kuro", "Pyon", "Mofu" }, Shown(repeater));

            DataBinding.Set("Order", 1);
            DataBinding.Set("Kind", 1);
            Host.Step(3);
            // Key 1 sorts by first letter, still ascending, and Kind 1 keeps only Kuro and Pyon, K
            // before P.
            Assert.Equal(new[] { "Kuro", "Pyon" }, Shown(repeater));

            DataBinding.Set("Kind", -1); // the full array comes back
            Host.Step(3);
            Assert.Equal(new[] { "Kuro", "Mofu", "Pyon" }, Shown(repeater));

            DataBinding.Set("Cards", Cards("Dee", "Ann", "Cy", "Bob")); // longer, with the same keys
            Host.Step(3);
            // Kind is back at -1, so all four new cards show, ordered by first letter: A, B, C, D.
            Assert.Equal(new[] { "Ann", "Bob", "Cy", "Dee" }, Shown(repeater));

            DataBinding.Set("Cards", Cards("Zed"));
            // Reset is called after binding a one-card array, and Zed is then the only item.
            repeater.Reset();
            Host.Step(3);
            Assert.Equal(new[] { "Zed" }, Shown(repeater));
            World.NoErrors();
        }

        [Fact]
        public void SceneDataOfTheOpenedSceneReachesBinders()
        {
            Begin();
            // The SceneData passed to the scene change is reached through the "SceneData" root
            // path once the change has completed and the player is no longer busy.
            var change = GameManager.ChangeScene("Option", new SceneData { { "QuestNumber", 3 } });
            Assert.True(World.Until(() => change.IsCompleted && !Player.Busy));
            var text = Make<ValueBinder>(("_value", "SceneData.QuestNumber")).GetComponent<Text>();
            Host.Step(2);
            Assert.Equal("3", text.text);

            // Writing through the binding path reaches the data held by GameManager's current
            // state, where GetInt reads 4 as well.
            DataBinding.SetValue("SceneData.QuestNumber", 4, null);
            Host.Step(2);
            Assert.Equal("4", text.text);
            Assert.Equal(4, GameManager.CurrentState.Data.GetInt("QuestNumber"));
            World.NoErrors();
        }
    }
}
