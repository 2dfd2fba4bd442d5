global using obsaren.game;
