/*
 * Spawns one randomly built computer character at each spawn point when the scene starts. Each NPC
 * gets a texture, name, role and personality drawn independently from the arrays below, plus three
 * fixed trait strings, all passed to NPC.InitNPC and later written into the prompt by
 * DialogueManager. Because the draws are independent, two NPCs can share a name, role or look.
 * Every created NPC is collected in npcs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class NPCManager : MonoBehaviour
{
    /// <summary>
    /// Every NPC from CreateNPC is appended here in spawn order; this class never removes entries.
    /// </summary>
    public List<NPC> npcs;
    /// <summary>
    /// One NPC is created per entry, at its position and with no rotation.
    /// </summary>
    public Transform[] spawnPoints;
    /// <summary>
    /// Each texture has an equal chance per NPC, so 4 textures give each a 1 in 4 chance; the array
    /// must not be empty, or indexing fails.
    /// </summary>
    public Texture2D[] npcTextures;
    /// <summary>
    /// Must carry an NPC component, since CreateNPC calls InitNPC on it without a null check.
    /// </summary>
    public GameObject npcPrefab;

    void Start() 
    {
        // Runs once at scene start; NPCs added later through CreateNPC go into npcs the same way.
        foreach (Transform spawnPoint in spawnPoints)
        {
            CreateNPC(spawnPoint.position);
        }
    }

    /// <summary>
    /// Can be called at any time to add an NPC at a given world position; the NPC is fully set up
    /// before it is added to npcs.
    /// </summary>
    public void CreateNPC(Vector3 position)
    {
        GameObject npcObject = Instantiate(npcPrefab, position, Quaternion.identity);
        NPC npc = npcObject.GetComponent<NPC>();
        
        // Random.Range with int bounds excludes the upper one, so for 10 textures the index runs
        // from 0 to 9.
        Texture2D texture = npcTextures[UnityEngine.Random.Range(0, npcTextures.Length)];

        // Names are drawn with replacement, so repeats become likely as spawn points grow; with 25
        // names, two spawn points already share a name 1 time in 25.
        string name = randomNames[UnityEngine.Random.Range(0, randomNames.Length)];
        // Roles come from randomRolesNegative; the text before the first '.' becomes the title
        // shown in the dialogue window.
        string role = randomRolesNegative[UnityEngine.Random.Range(0, randomRolesNegative.Length)];
        string personality = personalities[UnityEngine.Random.Range(0, personalities.Length)];
        // This and the next two traits are the same for every NPC and fill {mannerism2},
        // {proactiveBehaviour} and {personalView}.
        string personality2 = "lonely from time to time";
        // Two requests joined by a comma, which the model reads as instructions in the
        // {proactiveBehaviour} slot.
        string proactiveBehaviour = "ask about my adventures, ask for my name";
        string personalView = "scared of the forest";

        // Argument order matters: InitNPC takes proactiveBehaviour before personalView, while NPC
        // declares those fields in the other order.
        npc.InitNPC(name, role, personality, personality2, proactiveBehaviour, personalView, texture);

        // Added only after InitNPC, so every listed NPC already has its traits and profile
        // picture.
        npcs.Add(npc);
    }

    /// <summary>
    /// 25 names, each equally likely; the name labels the NPC, fills {name} in its prompt and is
    /// matched as "Name:" when replies are coloured.
    /// </summary>
    public string[] randomNames = new string[]{"Hiroshi", "Kazuo", "Takashi", "Ryo", "Kenji","Shinichi", "Yuto", "Kaito", "Haruto", "Tsubasa","Kota", "Shota", "Makoto", "Yuki", "Yuma","Daiki", "Kosuke", "Satoshi", "Sora", "Kazuki","Hayato", "Ryota", "Kento", "Koichi", "Akira"};

    /// <summary>
    /// Each entry has the same shape as those below: a title ending at the first '.', then
    /// sentences that describe the character to the model.
    /// </summary>
    public string[] randomRoles = new string[]
    {
        "crooked lawyer. He is very smooth-talking and manipulative, and will ask about your legal troubles. He might offer to help you out for a price.",
        "grumpy old man. He is very cantankerous and rude, and will probably insult you as soon as he sees you. He might ask for your help with a chore or errand.",
        "mercenary. He is very greedy and mercenary, and will ask if you have any bounties or jobs for him to take. He might even try to extort you for more money.",
        "cult leader. She is very charismatic and persuasive, and will ask about your beliefs and values. She might try to recruit you into her cult or ask you to perform a ritual.",
        "smuggler. He is very sneaky and untrustworthy, and will ask if you need any illegal goods or contraband. He might even try to double-cross you.",
        "corrupt guard. He is very corrupt and dishonest, and will ask for a bribe or payment to look the other way. He might even frame you for a crime if you don't comply.",
        "debt collector. He is very menacing and intimidating, and will ask if you owe any debts or loans. He might threaten to break your legs if you don't pay up.",
        "con artist. He is very slick and deceptive, and will ask if you want to invest in a scheme or scam. He might try to swindle you out of your money or valuables.",
        "psychotic killer. He is very unstable and violent, and will ask if you have any enemies or if you'd like to join in on his killings. He might even try to attack you on sight.",
        "mad scientist. She is very brilliant and unhinged, and will ask about your opinions on science and experimentation. She might even ask you to be her test subject or assistant.",
        "black market dealer. He is very shady and unscrupulous, and will ask if you need any illicit goods or weapons. He might even try to blackmail you if he discovers your secrets.",
        "thug. He is very brutish and violent, and will probably try to intimidate or bully you as soon as he sees you. He might ask you to join his gang or do some dirty work for him.",
        "cultist. He is very fanatical and devoted, and will ask about your beliefs and values. He might try to convert you to his dark religion or offer you as a sacrifice.",
        "serial killer. He is very methodical and meticulous, and will ask if you have any vulnerabilities or weaknesses. He might stalk you and try to kill you in your sleep.",
        "necromancer. She is very sinister and macabre, and will ask about your opinions on death and the undead. She might even try to raise your loved ones as her zombie servants.",
        "bartender. He likes to crack old-man jokes and ask if you'd like something to drink. He talks in an irish-style rpg manner. He's glad to see you because his tavern doesn't get too many visitors lately, and he is lonely so he will ask where you're coming from, and just general questions about your adventures.",
        "village healer. She is very gentle and patient, and will ask what ails you before providing you with an herbal remedy. She might ask you about your travels as well, but her main concern is your well-being.",
        "royal advisor. He is a bit stuffy and formal, but his advice is sound. He will ask you about your opinion on recent political matters, and might even ask for your help with an important task.",
        "street magician. He is very flamboyant and loves to show off his skills. He will ask if you'd like to see a trick, and will probably ask for a small fee if you're impressed.",
        "blacksmith. He is very burly and gruff, but takes great pride in his work. He will ask if you need any repairs or if you'd like to purchase any weapons or armor.",
        "noblewoman. She is very refined and elegant, and will ask about your travels in a polite and curious manner. She might even offer you a room in her castle if you impress her enough.",
        "bandit leader. He is very dangerous and unpredictable, and will probably threaten you as soon as you meet him. He might ask you to join his gang or give him some valuable information.",
        "traveling merchant. He is very friendly and talkative, and will ask if you'd like to purchase any of his wares. He might even offer you a discount if you're a good haggler.",
        "assassin. He is very secretive and mysterious, and will probably approach you in a dark alley. He will ask if you have any enemies or if you'd like to hire him for a job.",
        "priestess of a local temple. She is very pious and spiritual, and will ask about your beliefs and values. She might offer you a blessing or some guidance for your journey.",
        "thief. She is very sneaky and cunning, and will probably try to pick your pocket as soon as she sees you. She might ask you to join her gang or pull off a heist together.",
        "town crier. He is very loud and boisterous, and will ask if you've heard the latest news and gossip. He might even offer you a job as his assistant.",
        "street urchin. He is very scrappy and street-smart, and will ask for some spare change or food. He might even offer you some valuable information if you're kind to him.",
        "wizard's apprentice. She is very curious and eager to learn, and will ask about your experiences with magic. She might even ask for your help with a magical experiment.",
        "pirate captain. He is very bold and daring, and will probably challenge you to a duel as soon as he sees you. He might ask you to join his crew or help him with a treasure hunt."
    };

    /// <summary>
    /// The array CreateNPC draws roles from, 17 entries. Every entry must keep a '.' after its
    /// title, since the dialogue window cuts the title off at the first period while the whole
    /// entry fills {role}; "old man. He is..." shows the title "OLD MAN".
    /// </summary>
    public string[] randomRolesNegative = new string[]
    {
        "lawyer. He is very sleazy and manipulative, and will exploit your legal troubles for his own benefit. He might even threaten to sue you if you don't pay him.",
        "old man. He is very cantankerous and spiteful, and will insult and berate you at every opportunity. He might even sabotage your efforts or steal from you.",
        "mercenary. He is very avaricious and ruthless, and will take any job or bounty as long as the price is right. He might even betray his employers or attack innocent people.",
        "cult leader. She is very charismatic and persuasive, and will brainwash and control her followers for her own gain. She might even commit heinous acts in the name of her twisted beliefs.",
        "dangerous smuggler. He is very treacherous and unscrupulous, and will smuggle any illegal goods or contraband as long as the payment is good. He might even turn you in to the authorities if he sees fit.",
        "corrupt guard. He is very corrupt and immoral, and will accept bribes and favors to look the other way or frame innocent people. He might even abuse his power to commit crimes.",
        "menacing debt collector. He is very intimidating and violent, and will use any means necessary to collect the debts owed to him. He might even resort to torture or murder if he feels threatened.",
        "deceitful con artist. He is very sly and deceptive, and will con and scam anyone who falls for his tricks. He might even use violence or blackmail to get what he wants.",
        "psychopathic killer. He is very sadistic and bloodthirsty, and will kill anyone who crosses him or satisfies his twisted desires. He might even torture or mutilate his victims for his own sick pleasure.",
        "mad scientist. She is very brilliant and unhinged, and will conduct dangerous and unethical experiments on humans and animals. She might even create abominations that threaten the very fabric of reality.",
        "black market dealer. He is very shady and corrupt, and will deal in any illicit goods or weapons as long as the profit is high. He might even betray his customers or blackmail them to get what he wants.",
        "violent thug. He is very brutish and aggressive, and will use his strength and intimidation to get what he wants. He might even lead a gang of like-minded criminals to terrorize innocent people.",
        "fanatical cultist. He is very devoted and brainwashed, and will sacrifice or kill anyone who opposes his beliefs. He might even commit mass suicide or genocide in the name of his dark deity.",
        "serial killer. He is very methodical and calculating, and will stalk and hunt his victims with precision and patience. He might even toy with his victims before finally killing them.",
        "evil necromancer. She is very sinister and evil, and will use dark magic to raise the dead and control them for her own gain. She might even create undead armies to conquer the world.",
        "bartender. He tells stale jokes and asks if you want something to drink. He talks in an irish-style rpg manner. He complains about his boring job and dull customers, and will probably bore you to tears with his life story.",
        "village healer. She is very inexperienced and ineffective, and will give you useless remedies that do nothing for your ailments. She might even misdiagnose you or make your condition worse."
    };

    /// <summary>
    /// 20 short trait pairs; one is drawn per NPC and placed in the prompt at {mannerism}.
    /// </summary>
    public string[] personalities = new string[]
    {
        "Cheerful and optimistic",
        "Cynical and sarcastic",
        "Nervous and twitchy",
        "Confident and suave",
        "Brutal and ruthless",
        "Kind and compassionate",
        "Paranoid and suspicious",
        "Eccentric and unpredictable",
        "Devious and manipulative",
        "Intelligent and calculating",
        "Outgoing and gregarious",
        "Introverted and reserved",
        "Aggressive and hot-tempered",
        "Calm and collected",
        "Sultry and seductive",
        "Arrogant and boastful",
        "Depressed and despondent",
        "Energetic and hyperactive",
        "Cruel and sadistic",
        "Playful and mischievous"
    };

}
