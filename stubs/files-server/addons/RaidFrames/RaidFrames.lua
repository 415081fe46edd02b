RaidFrames = {}
